/*
 * Contract for objects checked against a GameObject, with enter and exit hooks.
 */
using UnityEngine;

namespace Farmland.Pokedex {
	public interface ILineWrap {
		bool Check (GameObject go);
		void OnEnter ();
		void OnExit ();
		Transform GetTransform ();
		bool IsCombin ();
	}
}
