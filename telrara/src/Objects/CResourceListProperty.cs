/*
 * Property holding a list of key/path pairs, saved as alternating &quot;-wrapped Key= and Value=
 * pieces. setResourcePath adds entries under new GUID keys, and the other helpers clear or read
 * the current list in place.
 */
using telrara.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace telrara.Objects
{
	public class CResourceListProperty:CProperty<List<KeyValuePair<string,string>>>
	{
		public CResourceListProperty()
		{

		}

		public CResourceListProperty(string name, IObject linkedObject, string fieldName)
			:base(name, linkedObject, fieldName)
		{

		}

		/// <summary>
		/// For example, a list holding ("k1", "a.png") saves as
		/// "&amp;quot;Key=k1&amp;quot;&amp;quot;Value=a.png&amp;quot;". A null list saves as an
		/// empty string.
		/// </summary>
		public override string ToString()
		{
			synchronizeField ();
			StringBuilder builder = new StringBuilder ();
			List<KeyValuePair<string,string>> pairs = _value;
			if(pairs==null)
			{
				return string.Empty;
			}
			for(int i=0;i<pairs.Count;i++)
			{
				KeyValuePair<string,string> pair = pairs [i];
				builder.Append ("&quot;Key="+pair.Key+"&quot;");
				builder.Append ("&quot;Value="+pair.Value+"&quot;");
			}
			return builder.ToString ();
		}

		public override object parse(string str)
		{
			List<KeyValuePair<string,string>> valueList=new List<KeyValuePair<string, string>> ();
			if (!string.IsNullOrEmpty (str))
			{
				string[] pairs = str.Split(new string[]{"&quot;"}, StringSplitOptions.RemoveEmptyEntries);
                string key = "";
                string value = "";
                // A pair is added only when a Value= piece arrives, using the latest key, or an
                // empty key if none came before. A Key= piece with no Value= piece after it is
                // dropped.
                for (int i = 0; i < pairs.Length; i++)
				{
					string pairPart = pairs [i];
					if(pairPart.Substring(0,4)=="Key=")
					{
						key = pairPart.Substring(4);
                        value = "";


                    }
					else if(pairPart.Substring(0,6)=="Value=")
					{
						value = pairPart.Substring(6);
                        valueList.Add(new KeyValuePair<string, string>(key, value));
                        key = "";
                        value = "";
                    }
				}

			}
			// Null or empty text stores an empty list, not null.
			setValue (valueList);
			return _value;
		}

		/// <summary>
		/// Adds to the current list without calling setValue, and does nothing when the list is
		/// null. A blank path adds a default pair whose key and value are null; otherwise the path
		/// is stored unchanged under a new GUID key.
		/// </summary>
		public void setResourcePath(string path)
		{
			KeyValuePair<string,string> pair;
			if(string.IsNullOrWhiteSpace(path))
			{
			    pair=default(KeyValuePair<string,string>);
			}
			else
			{
                string escapedPath = path;
				string key = Guid.NewGuid ().ToString ();
				pair = new KeyValuePair<string, string> (key, escapedPath);
			}
			List<KeyValuePair<string,string>> list = _value;
			if(list!=null)
			{
				list.Add (pair);
			}
		}
	
		public void removeAllResourcePaths()
		{
			List<KeyValuePair<string,string>> list=_value;
			if(list!=null)
			{
				list.Clear ();
			}
		}
		/// <summary>
		/// getResourceKeys and getResourcePaths return empty arrays when the list is null.
		/// </summary>
		public string[] getResourceKeys()
		{
			List<string> resultList = new List<string> ();
			if(_value!=null)
			{
				foreach(KeyValuePair<string,string> pair in _value)
				{
					resultList.Add (pair.Key);
				}
			}
			return resultList.ToArray ();
		}

		public string[] getResourcePaths()
		{
			List<string> resultList = new List<string> ();
			if(_value!=null)
			{
				foreach(KeyValuePair<string,string> pair in _value)
				{
					resultList.Add (pair.Value);
				}
			}
			return resultList.ToArray ();
		}
	}
}
