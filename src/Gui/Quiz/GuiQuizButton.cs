/*
 * Quiz answer button that colors itself by state and can erode its text letter by letter. Erosion
 * starts lazily: InitErosion gives each visible character a shuffled fade threshold, and
 * ErodeContent lowers them as t grows. UpdateErodedLabel then rewrites the label with alpha tags.
 * New content, ResetContent or re-enabling discards the erosion state.
 */
using UnityEngine;
using Model.Quiz;
using System.Text;
using System.Collections.Generic;
using MathExtension;


namespace Gui.Quiz
{
	public class GuiQuizButton : GuiMediaButton {
		public QuizcardId					_cardIndex;

		public enum State {
			Correct,
			Wrong,
			Normal
		}
		private State						_buttonState;

		private const byte					ERODE_FULL		= 255;
		private const byte					ERODE_START		= 254;
		private const byte					ERODE_RESTORE	= 128;
		private const byte					ERODE_DECREASE_PER_SECOND = 250;
		private int							_visibleLength;
		private byte[]						_erode;
		private int[]						_erodeValue;

		public void Start() {
			_buttonState = State.Normal;
			UpdateButtonColor();
		}

		void OnEnable() {
			_erode = null;
		}

		public void SetContent(QuizMediaCompound item, QuizcardId index) {
			SetLabel(item);
			_cardIndex	= index;
			_erode = null;
		}

		public void ErodeContent(float t) {

			if (_erode == null && _media.Text.Length > 0) {
				InitErosion();
			}

			if (_erode != null) {
				// Value grows to _visibleLength*255 at t = 1. A character with threshold 255 +
				// k*255 starts fading once value passes k*255 and is gone at (k+1)*255, so
				// characters vanish one by one.
				int value	= Mathf.FloorToInt(_visibleLength * ERODE_FULL * t);
				for (int i = 0; i < _media.Text.Length; ++i) {
					if (_erode[i] > 0) {
						int v	= _erodeValue[i] - value;
						_erode[i] = (byte)Mathf.Clamp(v, 0, ERODE_FULL);
					}
				}

				UpdateErodedLabel();
			}

			if (_media.HasImage) {
				_texture.alpha = t;
			}
		}

		public void ResetContent() {
			SetLabel(_media.Text);
			_erode = null;
		}

		public void UpdateButtonColor()
		{
			switch (_buttonState)
			{
			case State.Normal:
				SetColor(ButtonColorState.Blue);
				break;
			case State.Correct:
				SetColor(ButtonColorState.Green);
				break;
			case State.Wrong:
				SetColor(ButtonColorState.Red);
				break;
			}
		}

		public void SetButtonState(State state) {
			_buttonState = state;
			UpdateButtonColor();
		}

		private void UpdateErodedLabel() {
			string text = _media.Text;
			StringBuilder sb	= new StringBuilder();
			for (int i = 0; i < text.Length; ++i) {
				if (_erode[i] < ERODE_FULL) {
					// Partly eroded characters get an [xNN] tag holding their strength as two
					// lowercase hex digits.
					sb.Append("[x");
					sb.Append(hex(_erode[i], true));
					sb.Append(hex(_erode[i], false));
					sb.Append("]");
					sb.Append(text[i]);
					sb.Append("[-]");
				} else {
					sb.Append(text[i]);
				}
			}
			SetLabel(sb.ToString());
		}
		/// <summary>
		/// Adds 48 for digits and 87 for letters; 200 gives 'c' then '8'.
		/// </summary>
		private char hex(byte number, bool high) {
			int n = 0;
			if (high) {
				n = number >> 4;
			} else {
				n = number & 0x0f;
			}
			if (n >= 10) {
				n += 87;
			} else {
				n += 48;
			}
			return (char)n;
		}

		private void InitErosion() {
			int[] indices		= new int[_media.Text.Length];
			int index			= 0;
			List<int> indexList	= new List<int>(_media.Text.Length);

			// search for visible elements of the label
			for (int i = 0; i < _media.Text.Length; ) {
				int start = i;
				if (ParseSymbol(_media.Text, ref i)) {
					// skip symbols
					for (int j = start; j < i; ++j) {
						indices[j] = -1;
					}
					index += (i - start);
				} else {
					indices[i] = index;
					indexList.Add(i);
					++i;
				}
			}

			List<int> shuffledIndexList	= MathTools.CreateRandomPermutation<int>(indexList);

			_visibleLength	= shuffledIndexList.Count;
			_erode			= new byte[_media.Text.Length];
			_erodeValue		= new int[_media.Text.Length];
			for (int i = 0; i < _erode.Length; ++i) {
				_erode[i]	= ERODE_FULL;
				index		= indices[i];
				if (index >= 0) {
					// i-index is the visible ordinal. It picks a shuffled text position, and
					// subtracting that position's markup count gives the ordinal k used in the
					// threshold.
					int newIndex	= shuffledIndexList[i-index];
					newIndex		= newIndex - indices[newIndex];
					_erodeValue[i]	= ERODE_FULL + newIndex * ERODE_FULL;
				} else {
					_erodeValue[i]	= 16711680;
				}
			}
		}

		/// <summary>
		/// Besides NGUI markup, treats GuiButton.UnitSeparator followed by a digit 0 to 2 as one
		/// hidden symbol.
		/// </summary>
		private bool ParseSymbol (string text, ref int index) {
			if (NGUIText.ParseSymbol(text, ref index)) {
				return true;
			}

			int separatorLength	= GuiButton.UnitSeparator.Length;
			if (index + separatorLength + 1 > text.Length ||
				text[index] != '/') {
				return false;
			}

			if (text[index+separatorLength] < '0' || text[index+separatorLength] > '2') {
				return false;
			}

			string separator	= text.Substring(index, separatorLength);
			if (separator == GuiButton.UnitSeparator) {
				index	+= (separatorLength + 1);
				return true;
			}

			return false;
		}
	}
}
