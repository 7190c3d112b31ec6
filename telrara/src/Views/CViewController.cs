/*
 * Loads view modules from registered folders, wires each one to the model and its UI components,
 * and relays bus messages to them. addModuleFolder is static and must be called before initialize,
 * since loadingViews reads the folder list only once. UPDATE_ALL_VIEWS reaches every view, while
 * CURSOR_CHANGED reaches only CCursorView instances.
 */
using System;
using System.Collections.Generic;

using telrara.Buses;
using telrara.Model;
using telrara.Executors;
using telrara.Modules;

namespace telrara.Views
{
	public class CViewController: CModuleController
	{
		protected static List<string> _moduleFolders = new List<string>();
		private List<IView> _views;

		public void initialize() {

			_model = ParameterBus.getParameter<IModel>("Model");

			_views = new List<IView>();

			loadingViews();
			activateViews();

			MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS, onUpdateAllViews);
			MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.CURSOR_CHANGED, onCursorChanged);
		}

		private void loadingViews() {
			var viewEnumerator = new CModuleEnumerator<IView>();
			foreach(var folderName in _moduleFolders) {
				viewEnumerator.scanFolder(folderName, _views);
			}
		}

		
		public static void addModuleFolder(string folderName) {
			if(string.IsNullOrWhiteSpace(folderName)) {
				return;
			}

			var filePath = string.Empty;
	        if (System.Reflection.Assembly.GetEntryAssembly() != null)
	        {
	            filePath = System.Reflection.Assembly.GetEntryAssembly().Location;
	        }
	        string exePath = System.IO.Path.GetDirectoryName(filePath);
	        // The token "exepath" becomes the entry assembly's directory, so "exepath\Views" under
	        // an exe in directory D becomes "D\Views". Duplicates are checked after this
	        // replacement.
	        folderName = folderName.Replace("exepath", exePath);

			if(_moduleFolders.Contains(folderName)) {
				return;
			}

			_moduleFolders.Add(folderName);
		}

		private void activateViews() {
			for(int index = 0; index < _views.Count; index++) {
				var view = _views[index];
				if(view != null) {
					// Order matters: initialize runs before Model is set and before components are
					// linked, so a view's initialize sees no model.
					view.initialize();
					view.Model = _model;

					var componentNames = view.getComponentNames();
					foreach(var name in componentNames) {
						var query = new CQuery((int)telrara.Info.QueryCode.GET_COMPONENT_BY_NAME, "ComponentName", name);
						MessageBus.sendQuery(query);

						var component = query.getParameter<object>("Component", null);
						// The query result may be null when no component has that name; it is
						// passed on regardless.
						view.linkWithControl(component);
					}
				}
			}
		}

		private void onUpdateAllViews(object args) {
			for(int index = 0; index < _views.Count; index++) {
				var view = _views[index];
				if(view != null) {
					view.update();
				}
			}
		}

		private void onCursorChanged(object args) {
			for(int index = 0; index < _views.Count; index++) {
				var view = _views[index] as CCursorView;
				if(view != null) {
					view.onCursorChanged();
				}
			}
		}
	}
}
