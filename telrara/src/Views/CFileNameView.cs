/*
 * Sets the main window title from project values in ParameterBus. It queues itself onto the
 * window's UI thread when called from elsewhere, and does nothing if no main window is registered.
 */
using System;

using System.Windows;

using telrara.Buses;

namespace telrara.Views
{
	public abstract class CFileNameView: CView
	{
		public override void initialize()
		{
			base.initialize();
		}
		
		public override void linkWithControl(object control)
		{ }

		public override void update()
		{
			base.update();

			var mainWindow = ParameterBus.getParameter<Window>("MainWindow");
			if(mainWindow == null)
				return;
				
			if(!mainWindow.Dispatcher.CheckAccess())
			{
				mainWindow.Dispatcher.BeginInvoke(new Action(update));
				return;
			}

			var programName = ParameterBus.getParameter<string>("ProgramName", string.Empty);
			var projectName = ParameterBus.getParameter<string>("ProjectName", string.Empty);
			var projectFileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);

			string newTitle;
			// The project file name wins over the project name: with an empty file name, project
			// "P" and program "X", the title is "P - X".
			if(string.IsNullOrEmpty(projectFileName))
			{
				newTitle = projectName + " - " + programName;
			} 
			else 
			{
				newTitle = projectFileName + " - " + programName;
			}

			mainWindow.Title = newTitle;
		}
	}
}
