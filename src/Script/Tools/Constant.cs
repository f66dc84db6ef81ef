/*
 * Declares a callback delegate type that takes a GameObject.
 */
using UnityEngine;

public class Constant
{
	public delegate void DigCallBack (GameObject obj);
}
