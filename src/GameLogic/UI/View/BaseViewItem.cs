/*
 * Abstract view base whose SetContent hook does nothing unless overridden.
 */
namespace Farmland {
	public abstract class BaseViewItem {
		protected BaseViewItem ()
		{
		}

		public virtual void SetContent(UnityEngine.Transform tran){

		}
	}
}
