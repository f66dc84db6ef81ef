/*
 * Caches the icon Image, value Text and optional add-button child found under a Transform, then
 * fills them from a sprite name and a number. SetData hides the whole object when the icon name is
 * empty; otherwise it shows it with the loaded sprite and the count.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland;

namespace Farmland {
	public class CoinBean {
		private readonly GameObject _gameObject;
		private readonly Image _icon;
		private readonly Text _value;
		private readonly Transform _add;

		public CoinBean(Transform transform)
		{
			if (transform == null)
			{
				return;
			}

			_gameObject = transform.gameObject;
			_icon = transform.Find("icon").GetComponent<Image>();
			_value = transform.Find("value").GetComponent<Text>();
			_add = transform.Find("btnAddCoin");
		}

		public void SetData(string icon, int num, bool hasAdd = false)
		{
			if (icon.Equals(string.Empty))
			{
				_gameObject.SetActive(false);
				return;
			}

			_gameObject.SetActive(true);
			_icon.sprite = ResourceCacheMgr.Instance.LoadSprite(icon);
			_value.text = num.ToString();

			// Transform.Find returns null when no btnAddCoin child exists, so layouts without an
			// add button are allowed.
			if (_add != null)
			{
				_add.gameObject.SetActive(hasAdd);
			}
		}
	}
}
