/*
 * Fills a label from a text resource each time it is enabled, then runs the _recall delegate.
 */
using UnityEngine;
using Core;

namespace View.Tools
{
	public class LabelFromTextData : MonoBehaviour
	{
		public UILabel _label;
		public bool _localised;
		public EventDelegate _recall;	
		public string _resourceName = "credits";
		
    	private void OnEnable()
    	{
			if (_localised)
			{
				// The language name is appended to the resource name, and the English file is used
				// instead when that resource is missing or empty.
				string file = _resourceName + Core.Game.Language;
       			TextAsset text = Resources.Load(file) as TextAsset;
       			if (text == null || string.IsNullOrEmpty(text.text))
       			{
         			text = Resources.Load(_resourceName + "English") as TextAsset;
       			}
       			_label.text = text.text;
			}       
       		else      
       		{
         		TextAsset text = Resources.Load(_resourceName) as TextAsset;
       			_label.text = text.text;
       		}
       		_recall.Execute();
    	}	
	}
}
