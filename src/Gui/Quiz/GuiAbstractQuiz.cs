/*
 * Base for quiz panels, providing a difficulty-split timer bar, a horizontal panel shake and
 * special-effect bit flags. FlagList wraps an EQuizSpecialEffects bit set. Each panel holds three
 * of them: supported, queued and active effects. Subclasses register effects with
 * AddSpecialEffect, callers request them with ApplySpecialEffect, and InitTimebarValues clears the
 * queued and active sets.
 */
using UnityEngine;
using System;
using Core;
using MathExtension;
using Model.Quiz;
using Gui.Bar;


namespace Gui.Quiz
{
	/// <summary>
	/// Equality compares the whole bit set, so a list holding ResetTimer|PauseTimer does not equal
	/// ResetTimer; HasFlag tests single bits.
	/// </summary>
	public class FlagList {
		private GuiAbstractQuiz.EQuizSpecialEffects _list;

		public FlagList(GuiAbstractQuiz.EQuizSpecialEffects value)
			: base() {
			Reset(value);
		}

		public void Reset(GuiAbstractQuiz.EQuizSpecialEffects value) {
			_list = value;
		}

		public void SetFlag(GuiAbstractQuiz.EQuizSpecialEffects value) {
			_list |= value;
		}

		public void ClearFlag(GuiAbstractQuiz.EQuizSpecialEffects value) {
			_list &= ~value;
		}

		/// <summary>
		/// Returns true only when every bit of value is set; None always returns true.
		/// </summary>
		public bool HasFlag(GuiAbstractQuiz.EQuizSpecialEffects value) {
			return ((_list & value) == value);
		}

		public override bool Equals(object obj) {
			if (obj == null) {
				return false;
			}

			FlagList flagList = obj as FlagList;
			if ((object)flagList != null) {
				return (_list == flagList._list);
			}
			else {
				// Arguments that are not a FlagList are unboxed as the enum, so Equals also
				// accepts a bare EQuizSpecialEffects value.
				GuiAbstractQuiz.EQuizSpecialEffects flag = (GuiAbstractQuiz.EQuizSpecialEffects)obj;
				return (_list == flag);
			}
		}

		public override int GetHashCode() {
			return _list.GetHashCode();
		}

		public static bool operator ==(FlagList list, GuiAbstractQuiz.EQuizSpecialEffects value) {
			return list._list == value;
		}

		public static bool operator !=(FlagList list, GuiAbstractQuiz.EQuizSpecialEffects value) {
			return !(list._list == value);
		}
	}

	public abstract class GuiAbstractQuiz : AbstractGuiPanel {
		[Flags]
		public enum EQuizSpecialEffects
		{
			None					= 0x00,
			ResetTimer				= 0x01,
			PauseTimer				= 0x02,
			ShowAnswer				= 0x04,
			ShowFiftyFifty			= 0x08,
			ErodeContent			= 0x10,
			SwapAnswerButtons		= 0x20,
			MaxEffects				= 0x40		// max power of 2
		}

		[Serializable]
		public class TimebarMultiplier {
			public float	_limit;
			public float	_multiplier;
			public TimebarMultiplier(float limit, float value) {
				this._limit			= limit;
				this._multiplier	= value;
			}
		}

		public UIPanel					_timeUpPanel;
		public QuizResult				_result				= default(QuizResult);

		public float					_quizMaxAnswerTime	= 7.0f;
		public Events.VoidVoidDelegate	_onQuizFinished;

		public float					_shakeAmount		= 0.1f;
		public float					_shakeDuration		= 0.5f;
		public AnimationCurve			_shakeCurve;
		private float					_shakeTime			= 0f;

		public GuiSimpleTimebar			_playerTimeBar;

		public Events.VoidBoolDelegate	_onQuizButtonPressed;

		protected FlagList				_specialEffectsQueued	= new FlagList(EQuizSpecialEffects.None);
		protected FlagList				_specialEffectsActive	= new FlagList(EQuizSpecialEffects.None);
		protected FlagList				_specialEffectsAvailable= new FlagList(EQuizSpecialEffects.None);

		protected int					_settingIndex		= -1;

		public UIPanel Panel {
			get { return _uiPanel; }
		}

		/// <summary>
		/// The bar is re-split only when the difficulty index changes, and _settingIndex starts at
		/// -1 so the first call always splits it. Example: _percentNormalDamage 0.6 gives ranges 60
		/// and 40.
		/// </summary>
		protected virtual void InitTimebarValues() {
			int difficultyIndex = Game.Instance._settings._difficultyIndex;
			if (difficultyIndex != _settingIndex)
			{
				_settingIndex = difficultyIndex;

				int percent	= Mathf.CeilToInt(Game.Instance._settings._difficultySettings[difficultyIndex]._percentNormalDamage * 100.0f);
				_playerTimeBar._rangedTimebars[0]._percentRange = percent;
				_playerTimeBar._rangedTimebars[1]._percentRange = 100 - percent;
				_playerTimeBar.SetTimebarRanges();
			}

			_specialEffectsActive.Reset(EQuizSpecialEffects.None);
			_specialEffectsQueued.Reset(EQuizSpecialEffects.None);
		}

		protected virtual void ShowAndCalcTimebarValues(float scale) {
			var quizDifficulty = Game.Instance.CurrentDifficulty;
			// Time-limited difficulties halt at 0 percent. Answer time is _quizMaxAnswerTime times
			// scale times _timeScale, e.g. 7 * 1 * 1.5 = 10.5 seconds.
			float percent = quizDifficulty._hasTimeLimit ? 0f : quizDifficulty._percentNormalDamage;
			scale *= quizDifficulty._timeScale;
			_playerTimeBar.StartTimer(scale * _quizMaxAnswerTime, true);
			_playerTimeBar.SetTimeHaltPercent	= percent;
		}

		internal virtual UIButton GetCorrectAnswerButton() {
			return null;
		}

		protected void AddSpecialEffect(EQuizSpecialEffects specialEffect) {
			_specialEffectsAvailable.SetFlag(specialEffect);
		}

		/// <summary>
		/// Queues only supported effects that are neither queued nor active, so repeat requests
		/// return false instead of stacking.
		/// </summary>
		internal bool ApplySpecialEffect(EQuizSpecialEffects specialEffect) {
			bool contains	= _specialEffectsAvailable.HasFlag(specialEffect);
			if (contains) {
				bool isQueued	= _specialEffectsQueued.HasFlag(specialEffect);
				bool isActive	= _specialEffectsActive.HasFlag(specialEffect);
				if (isQueued || isActive) {
					return false;
				}

				_specialEffectsQueued.SetFlag(specialEffect);
				return true;
			}
			
			Debug.LogWarning("Quiz.ApplySpecialEffect '" + specialEffect + "' not implemented");
			return false;
		}

		protected bool HasSpecialAffect(EQuizSpecialEffects specialEffectBitList, EQuizSpecialEffects specialEffect) {
			return (specialEffectBitList & specialEffect) == specialEffect;
		}
		protected void SetSpecialAffect(ref EQuizSpecialEffects specialEffectBitList, EQuizSpecialEffects specialEffect) {
			specialEffectBitList |= specialEffect;
		}

		protected void ClearSpecialAffect(ref EQuizSpecialEffects specialEffectBitList, EQuizSpecialEffects specialEffect) {
			specialEffectBitList &= ~specialEffect;
		}

		internal void PauseTimer() {
			_playerTimeBar.StopTimer();
		}

		internal void ResetTimer() {
			_playerTimeBar.ResetTimer();
		}

		protected void ShowTimeUp(bool show) {
			_timeUpPanel.gameObject.SetActive(show);
		}

		/// <summary>
		/// Hides the time-up panel and puts the panel back at x = 0, so a running shake does not
		/// carry over.
		/// </summary>
		void OnDisable() {
			ShowTimeUp(false);
			ResetShaking();
		}

		protected void ResetShaking() {
			var position = transform.localPosition;
			position.x = 0;
			transform.localPosition = position;
		}

		protected void ShakeQuizCamera() {
			_shakeTime = _shakeDuration;
		}

		/// <summary>
		/// The offset follows _shakeCurve from 0 to 1 as _shakeTime counts down. The last offset
		/// remains until ResetShaking.
		/// </summary>
		protected void UpdateShaking() {
			if (_shakeTime > 0) {
				_shakeTime -= Time.deltaTime;
				float percent = _shakeTime / _shakeDuration;

				float amount = _shakeAmount * _shakeCurve.Evaluate(1-percent);
				var position = transform.localPosition;
				position.x = amount;
				transform.localPosition = position;
			}
		}
	}
}
