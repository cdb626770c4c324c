/*
 * Edits a numeric ID of up to 16 characters with a movable cursor, using on-screen buttons or the
 * keyboard. Each key button inserts its index in _sortedButtonKeys as digits at the cursor. Delete
 * removes the character before the cursor, left and right move the cursor, and search passes the
 * text to _quizletManager.DownloadQuizlet and then clears it. Update blinks the cursor and maps
 * arrow keys, Backspace, Return and digit keys onto the same methods.
 */
using UnityEngine;
using Model;

namespace Gui.Menu.Package
{
	public class GuiEnterID : MonoBehaviour 
	{
		public UILabel _labelID;
		public UILabel _labelCursor;
		public UIButton _buttonDelete;
		public UIButton _buttonSearch;
		public UIButton _buttonLeft;
		public UIButton _buttonRight;
		/// <summary>
		/// A button's position in this array is the number it inserts, and digit key Alpha0 + i
		/// presses entry i.
		/// </summary>
		public UIButton[] _sortedButtonKeys;
		public int _cursorPosition;
		public GuiPackageViewQuizlet _quizletManager;
		
		private float _time;
		private bool _lastShowCursor;
		
		void Awake() 
		{
			this.ClearID();
		}
		
		public void OnButtonPressed()
		{
		    if (UIButton.current == _buttonSearch)
			{
				HitSearchButton();
			} 
			else if (UIButton.current == _buttonDelete)
			{
				CursorDelete();
			} 
			else if (UIButton.current == _buttonLeft)
			{
				CursorGoLeft();
			} 
			else if (UIButton.current == _buttonRight)
			{
				CursorGoRight();
			}
			else 
			{
				this.HitKeyButton(UIButton.current);
			}
		}
		
		private void ClearID() 
		{
			this._labelCursor.text = string.Empty;
			this._labelID.text = string.Empty;
			this._cursorPosition = 0;
			this._time = 0.0f;
		}
		
		private void HitSearchButton()
		{
			string id = this._labelID.text;

            _quizletManager.DownloadQuizlet(id);

			this.ClearID();
		}
		
		private void HitKeyButton(UIButton hitkeybutton)
		{
			// Input stops once the ID reaches 16 characters.
			if (this._labelID.text.Length >= 16)
			{
				return;
			}
			
			int keypress = -1;
			
            for (int i = 0; i < _sortedButtonKeys.Length; ++i)
            {
				UIButton button = _sortedButtonKeys[i];
				if (hitkeybutton == button)
				{
					keypress = i;
					break;
				}
            }
			
			if (keypress >= 0)
			{
                string before = this._labelID.text.Substring(0, this._cursorPosition);
                string after = this._labelID.text.Substring(this._cursorPosition, this._labelID.text.Length - this._cursorPosition);
                // The index is inserted as decimal text at the cursor. For example, text "12" with
                // the cursor at 1 and key 7 becomes "172", with the cursor at 2.
                this._labelID.text = before + keypress + after;
				this._cursorPosition++;
				this._time = 0.0f;
			}
			else
			{
			    Debug.Log("GuiEnterID: unknown button was pressed.\n");
			}
		}
		
		private void CursorDelete()
		{
			if (this._cursorPosition > 0)
			{
				// Removes the character before the cursor. For example, "172" with the cursor at 2
				// becomes "12", with the cursor at 1.
				string before = this._labelID.text.Substring(0, this._cursorPosition - 1);
				string after = this._labelID.text.Substring(this._cursorPosition, this._labelID.text.Length - this._cursorPosition);
				this._labelID.text = before + after;
				this._cursorPosition--;
				this._time = 0.0f;
			}
		}
		
		private void CursorGoLeft()
		{
			if (this._cursorPosition > 0)
			{
				this._cursorPosition--;
				this._time = 0.0f;
			}
		}
		
		private void CursorGoRight()
		{
			if (this._cursorPosition < this._labelID.text.Length)
			{
				this._cursorPosition++;
				this._time = 0.0f;
			}
		}
		
		void Update()
		{
			// Every edit resets _time to 0, which forces a redraw and restarts the blink. The
			// cursor shows while the whole-second count is even, so 0–1 s is on and 1–2 s is off.
			bool force = (this._time == 0.0f);
            this._time += Time.deltaTime;
			
			bool show = ((Mathf.FloorToInt(this._time) & 1) == 0);
			if ((force) || (show != this._lastShowCursor))
			{
				this._lastShowCursor = show;
				
				string before = this._labelID.text.Substring(0, this._cursorPosition);
				// The text before the cursor is drawn inside an NGUI color tag closed by [-], so
				// the bar appears at the cursor's offset in the label.
				this._labelCursor.text = show ? "[00000000]" + before + "[-]|" : string.Empty;
			}
			
			// manage keys manually
			if (Input.GetKeyDown(KeyCode.LeftArrow))
			{
				this.CursorGoLeft();
			}
			if (Input.GetKeyDown(KeyCode.RightArrow))
			{
				this.CursorGoRight();
			}
			if (Input.GetKeyDown(KeyCode.Backspace))
			{
				this.CursorDelete();
			}
			if (Input.GetKeyDown(KeyCode.Return))
			{
				this.HitSearchButton();
			}
			for (int i = 0; i < _sortedButtonKeys.Length; ++i)
            {
                // KeyCode.Alpha0 + i relies on the digit key codes being consecutive enum values.
                if (Input.GetKeyDown(KeyCode.Alpha0 + i))
				{
					this.HitKeyButton(_sortedButtonKeys[i]);
				}
            }
		}
	}
}
