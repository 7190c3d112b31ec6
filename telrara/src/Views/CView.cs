/*
 * Shared base for view modules. It keeps the list of UI component names a view wants linked, and
 * reads or sets the current object through the model cursor. initialize must run before
 * getComponentNames, which reads the list that initialize creates.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Linq;
using System.Windows.Threading;

using telrara.Buses;
using telrara.Model;
using telrara.Objects;
using telrara.Executors;
using telrara.Modules;

namespace telrara.Views
{
	public abstract class CView: IView, ITelraraModule
	{
        private List<string> _componentNames;
        protected IModel _model;

        public abstract bool isCreatable();
        public abstract void linkWithControl(object control);

		public virtual void initialize() {
			_componentNames = new List<string>();
		}

		public virtual void update() {}

		public string[] getComponentNames() {
			return _componentNames.ToArray();
		}

		/// <summary>
		/// Duplicates are ignored, so each name is linked once.
		/// </summary>
		protected void addComponentName(string name) {
			if(_componentNames.Contains(name)) {
				return;
			}
			_componentNames.Add(name);
		}

		/// <summary>
		/// With no model attached, setting the current object does nothing and getCurrentObject
		/// returns null.
		/// </summary>
		protected void setCurrentObject(IObject currentObject) {
			if(_model != null) {
				_model.Cursor.Object = currentObject;
			}
		}

		protected IObject getCurrentObject() {
			if(_model == null) {
				return null;
			}
			return _model.Cursor.Object;
		}

		public IModel Model {
			get {
                return _model;
			}
			set {
				_model = value;
			}
		}
	}
}
