/*
 * Reuses the child objects of a container to display a list of items. The constructor hides the
 * template and every existing child. Display fills the non-template children in order, hides
 * leftovers and keeps up to five of them, then clones the template for items that still lack a
 * view. Clean destroys every child except the template.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Farmland
{
    public class ListView
    {
        private readonly Transform _container;

        private readonly Transform _template;

        /// <summary>
        /// Up to this many hidden leftover views are kept for later reuse; any beyond that are
        /// destroyed.
        /// </summary>
        private const int MaximumNumberOfReservations = 5;

        public ListView(Transform container, Transform template)
        {
            _container = container;
            _template = template;

            _template.gameObject.SetActive(false);

            for (int i = 0; i < _container.childCount; i++)
            {
                Transform child = _container.GetChild(i);
                if (child == _template)
                {
                    continue;
                }

                child.gameObject.SetActive(false);
            }
        }

        public void Display(List<BaseViewItem> wrap)
        {
            // Example: a template plus 8 children and 2 items fills children 1–2, and the 6
            // leftovers get counts 1–6, so only the last is destroyed. Destroy is deferred to the
            // end of the frame, so childCount stays stable during the loop.
            int sameViewIndex = 0;
            int destoryViewCount = 0;
            for (int i = 0; i < _container.childCount; i++)
            {
                Transform child = _container.GetChild(i);
                if (child == _template)
                {
                    continue;
                }

                if (sameViewIndex < wrap.Count)
                {
                    child.gameObject.SetActive(true);
                    wrap[sameViewIndex++].SetContent(child);
                }
                else
                {
                    child.gameObject.SetActive(false);
                    // destory unuse view 
                    if (++destoryViewCount > MaximumNumberOfReservations)
                    {
                        Object.Destroy(child.gameObject);
                    }
                }
            }

            for (int i = sameViewIndex; i < wrap.Count; i++)
            {
                // Create a new entry.
                GameObject newEntry = Object.Instantiate(_template.gameObject);
                newEntry.transform.SetParent(_container);
                // Keeping the template last means new entries stay in item order ahead of it.
                _template.SetAsLastSibling();
                //  new entry don't need to keep the scale
                newEntry.transform.localScale = Vector3.one;
                newEntry.SetActive(true);

                wrap[i].SetContent(newEntry.transform);
            }

            // The set of active children changed, so the container's layout is flagged for
            // recalculation.
            UnityEngine.UI.LayoutRebuilder.MarkLayoutForRebuild(_container.GetComponent<RectTransform>());
        }

        public void Clean()
        {
            // Walks backwards because detaching a child shifts the indices of the ones after it.
            for (int i = _container.childCount - 1; i >= 0; i--)
            {
                Transform child = _container.GetChild(i);
                if (child == _template)
                {
                    continue;
                }

                // Detaching takes the child out of childCount and layout at once, instead of
                // waiting for the deferred Destroy.
                child.SetParent(null);
                child.gameObject.SetActive(false);
                Object.Destroy(child.gameObject);
            }
        }

        public Transform GetContainer()
        {
            return _container;
        }
    }
}
