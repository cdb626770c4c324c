/*
 * Panel with a label that plays the quiz buttons' audio in list order, pausing 1.5 s after each
 * one that starts playing.
 */
using System.Collections;
using System.Collections.Generic;
using Events;
using Gui.Quiz;
using Model.Quiz;
using UnityEngine;
using VoidVoidDelegate = Events.VoidVoidDelegate;

namespace Gui.Menu
{
	public class GuiQuestionsAdded : AbstractGuiPanel
	{
		public UILabel						_label;

		public GuiQuestionsAdded()
		{
		}

		public override void ResetView()
		{
		}

		public void PlayAudioFromButtons(List<GuiQuizButton> buttons)
		{
			StartCoroutine(PlayAudioCoroutine(buttons));
		}

		private IEnumerator PlayAudioCoroutine(List<GuiQuizButton> buttons)
		{
			for (int i=0; i<buttons.Count; i++)
			{
				// A button whose PlayAudio returns false is skipped without any pause.
				if (buttons[i].PlayAudio())
				{
					yield return new WaitForSeconds(1.5f);
				}
			}
		}
	}
}
