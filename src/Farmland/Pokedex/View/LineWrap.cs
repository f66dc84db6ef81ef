/*
 * One tag button in the pokedex tag drag. Check tells whether a raycast hit belongs to the button.
 * OnEnter marks the tag and shows its Select child, OnExit unmarks and hides it, and IsCombin
 * reports the mark.
 */
using UnityEngine;

namespace Farmland.Pokedex
{
    /// <summary>
    /// 图鉴标签筛选里的一个标签：手指划过时连进线里（OnEnter），松手后复位（OnExit）
    /// </summary>
    public class LineWrap : ILineWrap
    {
        private readonly Transform _tran;
        private bool _combin;

        public DinoTag Tag { get; private set; }

        public LineWrap(Transform tran, DinoTag tag)
        {
            _tran = tran;
            Tag = tag;
        }

        /// <summary>
        /// go 是否是这个标签（或它的子物体）
        /// </summary>
        public bool Check(GameObject go)
        {
            // Walks up from the hit object through its parents, so a hit on the button's icon or
            // text counts; a null object gives false.
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
            {
                if (t == _tran)
                {
                    return true;
                }
            }
            return false;
        }

        public void OnEnter()
        {
            _combin = true;
            _tran.Find("Select").gameObject.SetActive(true);
        }

        public void OnExit()
        {
            _combin = false;
            _tran.Find("Select").gameObject.SetActive(false);
        }

        public Transform GetTransform()
        {
            return _tran;
        }

        public bool IsCombin()
        {
            return _combin;
        }
    }
}
