/*
 * Lists quiz cards just added to the pool as question and answer pairs on a fixed set of entry
 * widgets, then plays their audio. The skill panels are hidden while the state is open, and the
 * question skill panel is shown on exit.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace GameState
{
	using Gui;
	using Gui.Menu;
	using Model.Quiz;
	
	[System.Serializable]
	public class GameStateQuestionsAdded : AbstractGameState
	{
		public Gui.GuiQuestionAnswerEntry[] _questionAnswerButtons;

		public GameStateQuestionsAdded()
		{
		}
		
		public void ShowNewCards(QuizcardId[] newCardIds)
		{
			int size = 0;
			List<Gui.Quiz.GuiQuizButton> buttons = new List<Gui.Quiz.GuiQuizButton>();
			foreach (QuizcardId newCardId in newCardIds)
			{
				// Cards beyond the number of entries are dropped, and null ids are skipped without
				// using an entry; for example, 5 entries and ids [a, null, b] fill entries 0 and 1
				// and hide entries 2 to 4.
				if (size > _questionAnswerButtons.Length - 1)
					break;
				if (newCardId == null)
					continue;
				
				// The current package's backside setting is applied before each card's flipped
				// labels are read.
				QuizCard.FlipCard(MasterManager.Quiz.CurrentPackage.AlwaysBackside);

				QuizCard newCard = MasterManager.Quiz.GetCard(newCardId);
				NGUITools.SetActive(_questionAnswerButtons[size].gameObject, true);
				_questionAnswerButtons[size]._questionButton.SetLabel(newCard.FlippedFront);
				_questionAnswerButtons[size]._answerButton.SetLabel(newCard.FlippedBack);
				
				// Audio plays from the answer and question buttons in that order, taken from the
				// first panel's GuiQuestionsAdded if it has one.
				buttons.Add(_questionAnswerButtons[size]._answerButton);
				buttons.Add(_questionAnswerButtons[size]._questionButton);
				
				++size;
			}
			for (int i = size; i < _questionAnswerButtons.Length; ++i)
			{
				NGUITools.SetActive(_questionAnswerButtons[i].gameObject, false);
			}
			
			GuiQuestionsAdded guiQuestionsAdded = _uiPanels[0].GetComponent<GuiQuestionsAdded>();
			if (guiQuestionsAdded != null)
				guiQuestionsAdded.PlayAudioFromButtons(buttons);
		}

		public override void Enter()
		{
			base.Enter();
			global::MasterAudio.PlaySound("NewKnowledge");

			Core.Game.Instance._skillPanelControl.HideAllSkillPanels();
		}

		public override void Exit()
		{
			base.Exit();
			Core.Game.Instance._skillPanelControl.ShowQuestionSkillPanel();
		}
	}
}
