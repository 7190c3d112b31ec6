using System;
using System.Collections.Generic;

using telrara.Objects;

namespace telrara.Views
{
	/// <summary>
	/// Base of the views that follow the cursor (the current object). On a cursor change the view's
	/// controls are shown when the current object's class is one of the names given by
	/// addSetVisibleClassName, and hidden otherwise; with no names given they are always shown.
	/// </summary>
	public abstract class CCursorView: CView
	{
		private List<string> _setVisibleClassNames = new List<string>();

		/// <summary>
		/// Called by CViewController when the cursor changed.
		/// </summary>
		public virtual void onCursorChanged() {
			setControlsVisible(isVisibleForObject(getCurrentObject()));
		}

		/// <summary>
		/// Shows or hides the view's controls; subclasses apply it to their controls.
		/// </summary>
		protected virtual void setControlsVisible(bool isVisible) {
		}

		/// <summary>
		/// Adds a short class name of the objects for which the controls are shown.
		/// </summary>
		protected void addSetVisibleClassName(string className) {
			if(_setVisibleClassNames.Contains(className)) {
				return;
			}
			_setVisibleClassNames.Add(className);
		}

		private bool isVisibleForObject(IObject obj) {
			if(_setVisibleClassNames.Count == 0) {
				return true;
			}
			return obj != null && _setVisibleClassNames.Contains(obj.GetType().Name);
		}
	}
}
