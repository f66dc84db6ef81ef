/*
 * Keeps a list of named helper nodes that sit under bones of the m_target hierarchy, each with a
 * stored local position, rotation and scale. CreateNode adds any node that is missing, ReadNode
 * copies the current local transforms of existing nodes back into the list, and ClearNode deletes
 * them. All three find each bone by name with the same recursive search, then look for the node
 * under that bone.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoNodeCreator : MonoBehaviour
{
	/// <summary>
	/// One list entry: the bone to search for, the child name under it, and that child's local
	/// transform values.
	/// </summary>
	[System.Serializable]
	public class BoneWithNode
	{
		public string bone;
		public string node;
		public Vector3 pos;
		public Vector3 rot;
		public Vector3 scale;

	}
	public Transform m_target;
	public List<BoneWithNode> m_list;

	public void ClearNode(){
		if(m_target == null){
			return;
		}
		Transform trans = null;
		for(int i = 0;i < m_list.Count;i++){
			trans = FindChildByName(m_target,m_list[i].bone);		
			if(trans != null){
				Transform childTrans = trans.Find(m_list[i].node);
				if(childTrans != null){
					// DestroyImmediate removes the child at once, so a CreateNode in the same
					// frame sees it as gone.
					DestroyImmediate(childTrans.gameObject);
				}
			}
		}
	}

	public void CreateNode(){
		if(m_target == null){
			return;
		}
		Transform trans = null;
		for(int i = 0;i < m_list.Count;i++){
			trans = FindChildByName(m_target,m_list[i].bone);		
			if(trans != null){
				Transform childTrans = trans.Find(m_list[i].node);
				// A node that already exists is left as it is, so repeated calls add no
				// duplicates.
				if(childTrans == null){
					GameObject go = new GameObject();
					// The parent is set before the local values below, so they are applied
					// relative to the bone.
					go.transform.parent = trans;
					go.transform.localPosition = m_list[i].pos;
					go.transform.localScale = m_list[i].scale;
					go.transform.localEulerAngles = m_list[i].rot;
					go.name = m_list[i].node;
				}
			}
		}		
	}

	public void ReadNode(){
		if(m_target == null){
			return;
		}
		Transform trans = null;
		for (int i = 0; i < m_list.Count; i++)
		{
			trans = FindChildByName(m_target,m_list[i].bone);		
			if(trans != null){
				Transform childTrans = trans.Find(m_list[i].node);	
				if(childTrans != null){
					m_list[i].pos = childTrans.localPosition;
					m_list[i].rot = childTrans.localEulerAngles;
					m_list[i].scale = childTrans.localScale;
				}
			}
		}
	}

	/// <summary>
	/// Checks the direct children of root first, then searches each child subtree in order and
	/// returns the first match; root's own name is never matched.
	/// </summary>
	private Transform FindChildByName(Transform root,string name)
	{
		Transform t = root.Find(name);
		if(t != null)
		{
			return t;
		}
		foreach(Transform child in root)
		{
			t = FindChildByName(child,name);
			if(t != null)
			{
				return t;
			}
		}
		return null;
	}
}
