/*
 * Runs the quiz page whose _id matches _quizId; the page is shown when the panels open, and all
 * pages are hidden when they close. When the page finishes, its result is copied into _quizResult
 * and _onQuizFinished is called, so the caller must set that callback first. Escape does the same
 * with didSucceed false and questionTimer -1. During a prepared fight, the enemy's quiz skills are
 * applied to the page, and the question skill panel is flipped in while the state is active.
 */
using System;
using UnityEngine;

namespace GameState
{
	using Core;
	using Events;
	using Gui;
	using Model.Quiz;
	using Model.RPG.Characters.Skills;
	
	[System.Serializable]	
	public class GameStateQuiz : AbstractGameState
	{
		public string _quizId;
		public Gui.Quiz.GuiAbstractQuiz[] _quizGuiPages;

		public QuizResult _quizResult;
		public VoidVoidDelegate _onQuizFinished;

		protected Gui.Quiz.GuiAbstractQuiz _currentQuiz;
		public Gui.Quiz.GuiAbstractQuiz GetCurrentQuiz	{
			get {
				return _currentQuiz; 
			}
		}

		public GameStateQuiz()
		{
		}
		
		protected override void ShowPanels()
		{
			base.ShowPanels();
			
			foreach (Gui.Quiz.GuiAbstractQuiz guiQuiz in _quizGuiPages)
			{
				if (guiQuiz._id != _quizId)
					continue;
				_currentQuiz = guiQuiz;
				_currentQuiz._onQuizFinished = OnQuizFinished;
				_currentQuiz._onQuizButtonPressed = GameStateStack.State.Combat.OnQuizButtonPressed;
				GuiManager.ShowPanel(guiQuiz._uiPanel);
				
				if (!GameStateStack.State.Combat.IsFightPrepared())
					break;

				Model.RPG.Characters.Character fightingEnemy = GameStateStack.State.Combat.FightingEnemy.GetCharacter;
				foreach (QuestionSkill skill in fightingEnemy.TemplateQuizSkills)
					skill.Apply(null, this);
			}
		}

		public override void Enter()
		{
			base.Enter();
			global::MasterAudio.PlaySound("QuestionAppear");
			Game.Instance._skillPanelControl.FlipToQuestionSkillPanel(true);
		}

		public override void Exit()
		{
			base.Exit();
			Game.Instance._skillPanelControl.FlipToQuestionSkillPanel(false);
		}

		private void OnQuizFinished()
		{
			_quizResult = _currentQuiz._result;
			
			_onQuizFinished();
		}

		protected override void HidePanels()
		{
			base.HidePanels();
			
			foreach (Gui.AbstractGuiPanel guiQuiz in _quizGuiPages)
			{
				GuiManager.HidePanel(guiQuiz._uiPanel);
			}
		}

		public bool ApplySpecialEffect(Gui.Quiz.GuiAbstractQuiz.EQuizSpecialEffects specialEffect)
		{
			return _currentQuiz.ApplySpecialEffect(specialEffect);
		}

		public override void Update()
		{
			if(Input.GetKeyUp(KeyCode.Escape))
			{
				_quizResult = _currentQuiz._result;
				_quizResult.didSucceed = false;
				_quizResult.questionTimer = -1f;
				_onQuizFinished();
			}
		}
	}
}
