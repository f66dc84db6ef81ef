/*
 * Draws a dotted line between two transforms and runs a travelling glow along it. Init clones the
 * first child into num dots spaced between the endpoints; then LateUpdate re-places the dots each
 * frame and starts a coroutine that scrolls one dot's texture at a time, moving to the next dot
 * after each pass and pausing interval seconds between passes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 带有流光效果连线
public class AILink : MonoBehaviour
{
	// 流光速度
	public float		uv_spd;
	
	// 流光的间隔时间
	public float		interval;

	private Transform	m_from;
	private Transform	m_to;

	private bool		m_initialized;

	// 连线节点
	private List<Transform> m_dotList;

	// 当前动画索引
	private int		m_curUVAnimIdx;

	// 流光播放开始的时间
	private float		m_nextUVAnimTime;

	// 是否正在播放UV动画
	private bool		m_isUVFlowing;

	[SerializeField]
	public int num = 6;

	public void Init(Transform from, Transform to)
	{
		// 保存起点位置
		m_from = from;
		m_to = to;

        // With no child to clone, Init returns before m_initialized is set, so LateUpdate does
        // nothing.
        if (transform.childCount < 1)
            return;
        
		// 第一个节点
		GameObject first = transform.GetChild(0).gameObject;

		// 实例化对象
		m_dotList = new List<Transform>();
		m_dotList.Add(first.transform);
		for (int i = 1; i < num; i++)
		{
			GameObject dot = Instantiate(first);
			dot.transform.parent = this.transform;
			dot.transform.rotation = Quaternion.identity;
			m_dotList.Add(dot.transform);
		}
		
		RefreshLine();

		m_initialized = true;
	}

	public void LateUpdate()
	{
		if(!m_initialized)
		{
			return;
		}
		
		// 刷新坐标
		RefreshLine();
		
		// 专属动画
		RefreshUVAnim();
	}

	// 刷新流光播放动画
	private void RefreshUVAnim()
	{
		// 存在播放连线
		if(m_isUVFlowing)
		{
			return;
		}

		// 满足播放时间
		if(Time.realtimeSinceStartup > m_nextUVAnimTime)
		{
			// The flag allows only one coroutine at a time and is cleared when its pass ends.
			m_isUVFlowing = true;
			StartCoroutine(WaitUVFlow());
		}
	}
	
	private IEnumerator WaitUVFlow()
	{
		// Renderer.material gives this renderer its own material instance, so only this dot
		// scrolls; at uv_spd 2 a pass takes about 0.5 s.
		Material mat = transform.GetChild(m_curUVAnimIdx).GetComponentInChildren<MeshRenderer>().material;
		float progress = 0;

		while (progress < 1.0f)
		{
			// 记录流光运动的进度
			progress += Time.deltaTime * uv_spd;
			
			// 设置动画进度
			mat.SetTextureOffset("_Diffuse", new Vector2(progress, 0));
			
			yield return null;
		}

		// 更新动画索引
		m_curUVAnimIdx++;

		// 重置索引
		if (m_curUVAnimIdx >= num)
		{
			m_curUVAnimIdx = 0;
		}
		
		// 设置下一次播放的时间
		m_nextUVAnimTime = Time.realtimeSinceStartup + interval;

		// 清除防卡死信号
		m_isUVFlowing = false;
	}

	// 刷新连线吸附效果
	private void RefreshLine()
	{
		// 计算实际结束点位置
		Vector3 verticalDir = m_to.position - m_from.position;
		verticalDir.y = 0;
		float machigu = verticalDir.magnitude;
		verticalDir.Normalize();
		
		// Dots sit at fractions (i + 1) / (num + 1) of the segment, endpoints excluded: num 6
		// gives 1/7 through 6/7.
		for(int i = 0; i < m_dotList.Count; i++)
		{
			// mash 移动
			Vector3 rlt = Vector3.Lerp(m_from.position, m_to.position, (i + 1) * 1.0f / (num + 1));
			
			// 应用结果
			m_dotList[i].position = rlt;
		}
	}
}
