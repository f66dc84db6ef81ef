/*
 * One tab of the pokedex screen as an FSM state. Entering marks its tab as selected and fills the
 * shared list view from its HaveDataHandle. Leaving unmarks the tab. A "refresh" event refills the
 * list while this state is current.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Farmland.Pokedex
{
    /// <summary>
    /// 图鉴界面按占有状态分的一页：All 只列已收录的（新收录在前），Have 列全部图鉴
    /// </summary>
    public class HaveState : State
    {
        public enum HaveType
        {
            All,
            Have
        }

        private readonly Transform _tab;
        private readonly ListView _listView;
        private readonly HaveDataHandle _handle;

        public HaveState(Transform tab, ListView listView, HaveType type)
        {
            _tab = tab;
            _listView = listView;
            _handle = new HaveDataHandle(null, type);
        }

        public override void Enter()
        {
            base.Enter();
            _tab.Find("Select").gameObject.SetActive(true);
            Refresh();
        }

        public override void Leave()
        {
            base.Leave();
            _tab.Find("Select").gameObject.SetActive(false);
        }

        public override void OnEvent(object e)
        {
            base.OnEvent(e);
            // Equals is called on the string literal, so a null or non-string event simply
            // compares unequal rather than failing.
            if ("refresh".Equals(e))
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            List<BaseViewItem> views = new List<BaseViewItem>();
            // Items appear in the order FetchData returns.
            foreach (var data in _handle.FetchData())
            {
                views.Add(new PokedexViewItem(data));
            }
            _listView.Display(views);
        }
    }
}
