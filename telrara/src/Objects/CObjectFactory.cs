/*
 * Builds model objects by class name from types found in module folders. Folders are registered
 * through the static addModuleFolder, and this must happen before initialize. initialize scans the
 * folders once to fill the type table, then fetches the model from the parameter bus. createObject
 * instantiates the type, calls its initialize and adds it to that model when one was found.
 */
using System;
using System.Collections.Generic;
using telrara.Buses;
using telrara.Info;
using telrara.Modules;
using telrara.Model;
using System.Reflection;
using System.IO;

namespace telrara.Objects
{
	public class CObjectFactory:CModuleController
	{
		/// <summary>
		/// Keyed by the short type name without namespace. When two modules share a name, the first
		/// one scanned is kept.
		/// </summary>
		Dictionary<string,Type> _types=new Dictionary<string, Type>();
		/// <summary>
		/// Static, so every factory instance scans the same folders.
		/// </summary>
		protected static List<string> _moduleFolders=new List<string>();

		public void initialize()
		{
			loadObjectTypes ();

			_model = ParameterBus.getParameter<IModel> ("Model",null);
		}

		public IObject createObject(string className)
		{
			CCreateObjectArgs createArgs = new CCreateObjectArgs (className);
			return createObject(createArgs);
		}

		public IObject createObject(CCreateObjectArgs args)
		{
			if(args==null)
			{
				return null;
			}
			if(string.IsNullOrWhiteSpace(args.ClassName) || !_types.ContainsKey(args.ClassName))
			{
				ErrorBus.addError (MessagePriority.MESSAGE_PRIORITY_WARNING, "CObjectFactory. Unknown class name: " + args.ClassName);
				return null;
			}
			IObject createdObject=null;
			try
			{
				// Needs a public parameterless constructor. Any exception is reported as a
				// warning, and null is returned.
				createdObject = (IObject)Activator.CreateInstance (_types [args.ClassName]);
			}
			catch(Exception exc)
			{
				ErrorBus.addError (MessagePriority.MESSAGE_PRIORITY_WARNING, "CObjectFactory. Creating object error  Message: " + exc.Message);
			}

			if(createdObject == null)
			{
				return null;
			}
			// initialize runs before addObject, so the model receives an object that already has
			// its ID and properties.
			createdObject.initialize ();

			if(_model!=null)
			{
				_model.addObject (createdObject, true);
			}


			return createdObject;
		}

		private void loadObjectTypes()
		{
			// Scanning yields instances, but only their types are kept in _types.
			List<IObject> executors = new List<IObject> ();
			CModuleEnumerator<IObject> moduleEnumerator = new CModuleEnumerator<IObject> ();
			foreach (string folderName in _moduleFolders)
			{
				moduleEnumerator.scanFolder (folderName, executors);
			}

			for(int i=0;i<executors.Count;i++)
			{

				IObject obj=executors[i];
				if(obj!=null)
				{
					string name = obj.GetType ().Name;
					if(!_types.ContainsKey(name))
					{
						_types.Add (name, obj.GetType());
					}
				}
			}
		}

		public static void addModuleFolder(string folderName)
		{
			if (string.IsNullOrWhiteSpace (folderName))
			{
				return;
			}

			// The "exepath" token becomes the entry assembly's folder, so "exepath/modules" points
			// next to the executable. Without an entry assembly the token stays as written.
			// Duplicates are checked after this replacement.
			if (System.Reflection.Assembly.GetEntryAssembly () != null) {
				string applicationFolder = Path.GetDirectoryName (System.Reflection.Assembly.GetEntryAssembly ().Location);
				folderName = folderName.Replace ("exepath", applicationFolder);
			}


			if (_moduleFolders.Contains (folderName))
			{
				return;
			}
			_moduleFolders.Add (folderName);
		}


	}
}
