/*
 * Static helpers for UI and gameplay code. They cover pointer-over-UI tests that ignore one
 * mask-tagged hit, and conversion from screen or world to a 1080x1920 reference layout. They also
 * provide second-to-text formatters, prefab instantiation through ResourceCacheMgr, currency and
 * weighted-random math, recursive layer and color changes on hierarchies, and item serialization
 * to id:count text. FormatTimeString, GetTimeBySeconds, GetShortTimeBySeconds and the three item
 * serializers share one static StringBuilder. Each clears it first and returns a new string, so
 * calls into them must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Farmland.Data;

public class Utility
{
	static private StringBuilder m_strBld = new StringBuilder();

	public const float WIDTH = 1080.0f;
	public const float HEIGHT = 1920.0f;

	/// <summary>
	/// This is the centre of the reference layout, (540, 960); it is a mutable static field, not a
	/// constant.
	/// </summary>
	public static Vector2 Screen_Center = new Vector2(WIDTH / 2.0f, HEIGHT / 2.0f);
    
	public static bool IsPointerOverUIObject(Canvas canvas, Vector2 screenPosition)
	{
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
		eventDataCurrentPosition.position = screenPosition;
		// The canvas must carry a GraphicRaycaster, and only that canvas's graphics are tested,
		// unlike the parameterless overload, which queries every raycaster of the current
		// EventSystem.
		GraphicRaycaster uiRaycaster = canvas.gameObject.GetComponent<GraphicRaycaster>();
        List<RaycastResult> results = new List<RaycastResult>();
		uiRaycaster.Raycast(eventDataCurrentPosition, results);

		// At most one mask-tagged hit is removed; the break is required because removing from the
		// list inside foreach would make the next iteration throw.
		foreach (RaycastResult result in results) {
			if (result.gameObject.tag == "mask")
			{
				results.Remove (result);
				break;
			}
		}

		//gameobject under the mouse position is not only MaskLayer

		bool bOverUIObject = results.Count > 0;
		return bOverUIObject;

	}

	public static bool IsPointerOverUIObject()
	{
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
		eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

		foreach (RaycastResult result in results) {
			if (result.gameObject.tag == "mask")
			{
				results.Remove (result);
				break;
			}
		}

		bool bOverUIObject = results.Count > 0;
		return bOverUIObject;

	}

	/// <summary>
	/// Rotates dir in the XZ plane by angle in radians and drops y: (1, 0, 0) at π/2 gives (0, 0,
	/// 1).
	/// </summary>
	public static Vector3 Rotete(Vector3 dir, float angle)
	{
		Vector3 v = Vector3.zero;
		v.x = dir.x * Mathf.Cos(angle) - dir.z * Mathf.Sin(angle);
		v.z = dir.x * Mathf.Sin(angle) + dir.z * Mathf.Cos(angle);

		return v;
	}

	/// <summary>
	/// Sets the layer on obj and on every descendant; a null obj is ignored.
	/// </summary>
	public static void SetLayer (GameObject obj, int newLayer)
	{
		if (null == obj)
		{  
			return;
		}
		obj.layer = newLayer;

		for (int i = 0; i < obj.transform.childCount; i++)
		{
			Transform child = obj.transform.GetChild(i);
			child.gameObject.layer = newLayer;
			if (child.childCount > 0)
			{
				SetLayer(child.gameObject, newLayer);
			}
		}
	}

	public static Vector3 ScreenToUIPoint(Vector3 screenPos)
	{
		float ratio = (float)Screen.width / (float)Screen.height;
		float widthBaseRatio = 1080.0f/1920.0f;
		// Because ratioCoefficient multiplies in Screen.width / Screen.height, ratioWidth reduces
		// to HEIGHT / Screen.height, so both axes scale by the same factor: a 1440x2560 screen
		// scales by 0.75.
		float ratioCoefficient = ratio / widthBaseRatio;
		float ratioWidth = WIDTH / Screen.width * ratioCoefficient;
		float ratioHeight = HEIGHT / Screen.height;

        screenPos.x *= ratioWidth;
		screenPos.y *= ratioHeight;
		screenPos.z = 0;
		return screenPos;
	}

	public static Vector3 WorldToUIPoint(Vector3 worldPos)
	{
		if (Camera.main == null)
			return Vector3.zero;
		
		Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
		screenPos.z = 0;
		return ScreenToUIPoint(screenPos);
	}

	/*
	 * second
	 */
	public static string GetShortTimeString(int time)
	{
		if (time <= 0) {
			return "0s";
		}
		
		// Only the largest unit is shown, with the next unit added as a fraction rounded to two
		// decimals: 5400 gives 1.5h and 90 gives 1.5m, and seconds are ignored once hours are
		// shown.
		int hour = time / 3600;
		int min = time / 60 % 60;
		int sec = time % 60;


		string strInfo = string.Empty;
		if (hour > 0) {
			float hours = (float)hour + (float)min/60f;
			strInfo = Mathf.RoundToInt (hours*100)/100f + "h";
		}
		else if (min > 0) {
			float mins = (float)min + (float)sec/60f;
			strInfo = Mathf.RoundToInt (mins*100)/100f + "m";
		}
		else {
			strInfo = sec + "s";
		}
		return strInfo;
	}

	public static string FormatTimeString (int second)
	{
		// Shows two units starting from the largest non-zero one: 90061 gives 1d 1h, 86400 gives
		// 1d 0h and 125 gives 2m 5s.
		int day = second / 86400;
		int hour = second / 3600 % 24;
		int min = second / 60 % 60;
		int sec = second % 60;
		
		m_strBld.Remove (0, m_strBld.Length);
		if (day > 0) {
			m_strBld.Append (string.Format ("{0}d {1}h", day, hour ));
		} else if (hour > 0) {
			m_strBld.Append (string.Format ("{0}h {1}m", hour, min ));
		} else if (min > 0) {
			m_strBld.Append (string.Format ("{0}m {1}s", min, sec ));
		} else {
			
			m_strBld.Append (string.Format ("{0}s", sec ));
		}
		return m_strBld.ToString ();
	}
	

	public static string GetTimeBySeconds(int second, bool full = true)
	{
		if (second <= 0)
		{
			return "00:00:00";
		}
		
		// Hours are not wrapped at 24, so 90000 gives 25:00:00; with full set to false, 3725 gives
		// 01:02 (hours and minutes) and 125 gives 02:05 (minutes and seconds).
		int hour = second / 3600;
		int min = second / 60 % 60;
		int sec = second % 60;
		
		m_strBld.Remove(0, m_strBld.Length);
		if (full) {
		
			if (hour < 10) {
				m_strBld.Append("0");
			}
			m_strBld.Append(hour.ToString());
			
			m_strBld.Append(":");
			
			if (min < 10) {
				m_strBld.Append("0");
			}
			m_strBld.Append(min.ToString());
			
			m_strBld.Append(":");
			
			if (sec < 10) {
				m_strBld.Append("0");
			}
			m_strBld.Append(sec);
		
		}else {
			if (hour>0) {
				if (hour < 10) {
					m_strBld.Append ("0");
				}
				m_strBld.Append (hour.ToString ());
			
				m_strBld.Append (":");
			
				if (min < 10) {
					m_strBld.Append ("0");
				}
				m_strBld.Append (min.ToString ());
			}
			else {
				if (min < 10) {
					m_strBld.Append ("0");
				}
				m_strBld.Append (min.ToString ());

				m_strBld.Append (":");
			
				if (sec < 10) {
					m_strBld.Append ("0");
				}
				m_strBld.Append (sec);
			}
		}
		return m_strBld.ToString();
	}
	
	public static string GetShortTimeBySeconds(int second)
	{
		if (second <= 0)
		{
			return "00:00";
		}
		
		// Minutes are not wrapped into hours, so 3725 gives 62:05.
		int min = second / 60;
		int sec = second % 60;
		
		m_strBld.Remove(0, m_strBld.Length);
		if (min < 10) {
			m_strBld.Append("0");
		}
		m_strBld.Append(min.ToString());
		
		m_strBld.Append(":");
		
		if (sec < 10) {
			m_strBld.Append("0");
		}
		m_strBld.Append(sec);
		return m_strBld.ToString();
	}

	public static GameObject CreateGameObject(string strPath, Transform parent)
	{
		GameObject prefab = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.Load(strPath) as GameObject;
		if (prefab != null) {
			GameObject _go = GameObject.Instantiate (prefab) as GameObject;
			// SetParent keeps the world pose, so the local position, scale and rotation are reset
			// afterwards, and a RectTransform is also stretched to fill its parent with zero
			// offsets.
			_go.transform.SetParent (parent);
			_go.transform.localPosition = Vector3.zero;
			_go.transform.localScale = Vector3.one;
			_go.transform.localEulerAngles = Vector3.zero;
			RectTransform rtf = _go.GetComponent<RectTransform>();
			if (rtf != null)
			{
				rtf.anchorMin = Vector2.zero;
				rtf.anchorMax = Vector2.one;
				rtf.offsetMin = rtf.offsetMax = Vector2.zero;
			}
			return _go;  
		} else {
			LogWarning ( strPath + "not find");
		}
		return null;
	}

	public static int CurrencyConvertToGem(Currency currency, int val)
	{
		float exchangeRate = 1.0f;
		switch (currency)
		{
		// Only Bubble and Coin use a configured rate, and any other currency converts one to one;
		// the result rounds up, so 250 at a rate of 100 gives 3.
		case Currency.Bubble: exchangeRate = Singleton<UtilityDataMgr>.Instance.ConfigData.exchangeRateBubble; break;
		case Currency.Coin: exchangeRate = Singleton<UtilityDataMgr>.Instance.ConfigData.exchangeRateCoin; break;
		}
		
		return Mathf.CeilToInt(val / exchangeRate);
	}
	
	public static int GetIndexByProbability(List<float> list)
	{
		float totalWeight = 0;
		for (int i = 0; i < list.Count; i++)
		{
			totalWeight += list[i];
		}
		
		// Each index owns the interval (sum of earlier weights, that sum plus its own]: weights
		// [1, 3] and a draw of 2.5 pick index 1. A draw of exactly 0, an empty list or a zero
		// total falls through to index 0. No interval matches an entry of zero weight.
		float randomWeight = UnityEngine.Random.Range(0, totalWeight);
		
		for (int i = 0; i < list.Count; i++)
		{
			float minWeight = 0;
			for (int j = 0; j < i; j++)
			{
				minWeight += list[j];
			}
			float maxWeight = minWeight + list[i];
			
			if (randomWeight > minWeight && randomWeight <= maxWeight)
			{
				return i;
			}
		}
		
		return 0;
	}

	public static void SetGray(Image icon, bool isGray)
	{
		// The gray material comes from PreHoldEffectMgr.instance; setting the material to null
		// makes the Image fall back to Unity's default UI material.
		Material mat = PreHoldEffectMgr.instance.m_matGray;
		if (isGray)
		{
			icon.material = mat;
		}
		else
		{
			icon.material = null;
		}
	}

	public static void SetGrayAll(Transform root, bool isGray)
	{
		// GetComponentsInChildren includes root's own Image and skips inactive objects.
		Image[] images = root.GetComponentsInChildren<Image>();
		for (int i = 0; i < images.Length; i++)
		{
			SetGray(images[i], isGray);
		}
	}

    public static void SetTransparentAll(Transform root, bool isTrans)
    {
        Image[] images = root.GetComponentsInChildren<Image>();
        for (int i = 0; i < images.Length; i++)
        {
            // Only alpha changes, to 0.5 or 1, so an image's earlier alpha is not restored.
            Color color = new Color();
            color.r = images[i].color.r;
            color.g = images[i].color.g;
            color.b = images[i].color.b;
            if (isTrans)
                color.a = 0.5f;
            else
                color.a = 1.0f;
            images[i].color = color;
        }

    }



	public static DateTime TimestampToDateTime (int time)
	{
		System.DateTime z = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); 
		
		// time is Unix seconds in UTC, converted to the device's local zone: 0 gives the 1970
		// epoch in local time.
		return TimeZone.CurrentTimeZone.ToLocalTime (z.AddSeconds ((double)time));
	}

	public static string ConvertItemToNetItem(int itemId, int cnt){
		m_strBld.Remove (0, m_strBld.Length);
		m_strBld.Append (itemId.ToString ());
		m_strBld.Append (":");
		m_strBld.Append (cnt.ToString ());

		return m_strBld.ToString ();
	}

	public static string ConvertItemListToNetItems (List<ItemData> listItem)
	{
		if (listItem==null || listItem.Count == 0) {
			return string.Empty;
		}

		m_strBld.Remove (0, m_strBld.Length);
		for (int i = 0; i < listItem.Count; i++) {
			// Produces id:count pairs joined by commas, such as 101:2,205:1, from each item's
			// config id and runtime count.
			m_strBld.Append (listItem [i].m_cfgData.id.ToString ());
			m_strBld.Append (":");
			m_strBld.Append (listItem [i].m_rtData.m_cnt.ToString());

			if (i < (listItem.Count - 1)) {
				m_strBld.Append (",");
			}
		}
		return m_strBld.ToString ();
	}

	public static string ConvertItemDicToNetItems (Dictionary<int,int> dicItems)
	{
		if (dicItems==null || dicItems.Count == 0) {
			return string.Empty;
		}

		m_strBld.Remove (0, m_strBld.Length);
		int iCount = 0;
		foreach (KeyValuePair<int ,int> _item in dicItems) {
			m_strBld.Append (_item.Key.ToString ());
			m_strBld.Append (":");
			m_strBld.Append (_item.Value.ToString ());

			// Pairs follow the dictionary's enumeration order, and iCount leaves out the comma
			// after the last pair.
			if (iCount < (dicItems.Count - 1)) {
				m_strBld.Append (",");
			}
			iCount++;
		}
		return m_strBld.ToString ();
	}

	public static void ChangeChildrenLayers(GameObject go, int layer)
	{
		go.layer = layer;
		// Gives the same result as SetLayer but without its null check; foreach over a Transform
		// visits the direct children, inactive ones included.
		foreach (Transform trans in go.transform) ChangeChildrenLayers(trans.gameObject, layer);
	}
	
	public static Transform FindChildByName(Transform root, string name)
	{
		// Checks direct children first, then each subtree in depth-first order.
		Transform child = root.Find(name);
		if (child != null) return child;
		foreach (Transform trans in root)
		{
			child = FindChildByName(trans, name);
			if (child != null) return child;
		}
		return null;
	}
	
	public static void SetChildrenColorAlpha(GameObject go, float alpha)
	{
		MaskableGraphic mg = null;
		
		// An Image takes priority over a Text on the same object, and every descendant is visited,
		// inactive ones included.
		Image s = go.GetComponent<Image>();
		if (s != null) 
		{
			mg = s;
		}
		else
		{
			Text t = go.GetComponent<Text>();
			if (t != null) mg = t;
		}
		
		if (mg != null)
		{
			Color color = mg.color;
			color.a = alpha;
			mg.color = color;
		}
		
		foreach (Transform trans in go.transform) SetChildrenColorAlpha(trans.gameObject, alpha);
	}
	
	public static List<int> GetAverageList(int number, int cnt)
	{
		List<int> list = new List<int>();
		// Splits number into cnt parts that differ by at most one, with the larger parts first: 10
		// into 3 gives ceil(3.33) = 4 with remainder 1, so [4, 3, 3], and 9 into 3 gives [3, 3,
		// 3]. A cnt of 0 throws on the modulo.
		int averageNum = Mathf.CeilToInt((float)number / (float)cnt);
		int remainNum = number % cnt;
		
		if (remainNum == 0)
		{
			for (int i = 0; i < cnt; i++) 
			{
				list.Add(averageNum);
			}
		}
		else
		{
			for (int i = 0; i < remainNum; i++) 
			{
				list.Add(averageNum);
			}

			for (int i = 0; i < cnt - remainNum; i++) 
			{
				list.Add(averageNum - 1);
			}
		}

		Log(number + " = ");
		
		for (int i = 0; i < list.Count; i++) 
		{
			Log(list[i] + " - ");
		}

		return list;
	}

	public static int SortTransformByName(Transform a, Transform b)
	{
		return string.Compare(a.name, b.name);
	}

	public static string NumberToString(int num)
	{
		if (num < 1000) {
			return num.ToString();
		}

		StringBuilder strBuf = new StringBuilder();
		strBuf.Append(num.ToString());
		// Inserts a comma every three digits from the right, so 1234567 gives 1,234,567.
		for (int i = strBuf.Length - 3; i > 0 ; i -= 3) {
			strBuf.Insert(i, ",");
		}

		return strBuf.ToString();
	}

	public static void Log(object strLog)
	{
	}
	
	public static void LogWarning(object strLog)
	{
	}
	
	public static void LogError(object strLog)
	{
	}

	public static void LogFormat(string strLog, params object[] args)
	{
	}
	
	public static void LogWarningFormat(string strLog, params object[] args)
	{
	}
	
	public static void LogErrorFormat(string strLog, params object[] args)
	{
	}
	
	public static void LogAssertionFormat(string strLog, params object[] args)
	{
	}
}
