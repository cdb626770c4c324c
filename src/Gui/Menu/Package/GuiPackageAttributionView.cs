/*
 * Each time the panel is enabled, rebuilds the label from the preloaded attribution lines: drops
 * everything up to the first colon, sorts with string.CompareTo and writes one entry per line.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using Gui;
using System.Text;
using Events;

namespace Gui.Menu.Package
{
	public class GuiPackageAttributionView : AbstractGuiPanel
	{
		public UILabel _label;

		void Awake()
		{

		}
		
		public override void ResetView()
		{
		}
		
		void OnEnable()
		{
			List<string> texts = MasterManager.Quiz.AttributionPreloaded;
			_label.text = string.Empty;
			
			StringBuilder sb = new StringBuilder();

			List<string> attribs = new List<string>(texts.Count);
			foreach(string line in texts)
			{
				// If a line has no colon, IndexOf gives -1, so Substring(0) keeps the whole line.
				int i = line.IndexOf (":");
				attribs.Add(line.Substring(i+1));
			}
			attribs.Sort(
				  delegate(string x, string y)
				  {
					return x.CompareTo(y);
					}
			);

			
			foreach(string line in attribs)
			{
				sb.AppendLine(line);
			}

			_label.text = sb.ToString();
		}

	}
}
