/*
 * Runs the tutorial overlay as a sequence of info panels selected by _currentDisplayTextIndex,
 * with the Animator driven through its Index integer and its Next and SkipIntro triggers. Each
 * step can place the local player and tutorial monsters relative to room 1 of the current floor,
 * reset player stats by stage and spawn a chest. Spawned monsters and chests are recorded in
 * _characters and _items so RemoveMonstersAndItemsFromField can take them off before the next
 * step. LateUpdate positions a swipe hand, dot and circle by lerping between _fromPosition and
 * _toPosition with _tPosition, and slides the info widget between its lower and upper anchors.
 * Quiz and upgrade screens hold game states that ClearQuiz, ClearUpgrade and QuitTutorial pop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Adapter.Characters;
using Adapter.Floors;
using MathExtension;
using Model.Dungeon;
using Model.RPG.Characters;
using Model.RPG.Characters.Upgrades;
using Model.RPG.Items;
using Core;
using Gui.Menu;
using UnityEngine;
using View.Camera;
using Gui.Quiz;
using Tools.InputStyle;

namespace View
{
	public class TutorialMode : MonoBehaviour
	{	
		private Animator _animator;
		/// <summary>
		/// Lerp factor for the swipe motion. LateUpdate moves the swipe sprites only while it lies
		/// in [0, 1], so any value outside that range freezes them in place.
		/// </summary>
		public float _tPosition;
		private Vector3 _fromPosition, _toPosition;
		/// <summary>
		/// Extra aspect ratio the swipe dot gains at _tPosition 1. SetSwipePositions derives it
		/// from the on-screen swipe length.
		/// </summary>
		private float _aspectRatioByDistance;
		private const float AspectRatioFactor = 50.0f;

		private int2 _direction = int2.zero;
		public int SwipeMotionScale = 2;
		private List<DungeonCharacter> _characters = new List<DungeonCharacter>();
		private List<DungeonItem> _items = new List<DungeonItem>();
		public InfoTextDisplay[] _displayText;
		/// <summary>
		/// The value -1 marks the intro before the first panel. SetTutorialMode resets to it, and
		/// LateUpdate and FadeOutJumpToNextDisplay test for it to skip the intro.
		/// </summary>
		private int _currentDisplayTextIndex;
		/// <summary>
		/// Panel indices that show a quiz. For these, and for those in
		/// _sildeToUpperDisplayTextIndex, the info widget slides to its upper anchors.
		/// </summary>
		public int[] _quizDisplayTextIndex;
		public int[] _sildeToUpperDisplayTextIndex;
		public UISprite _infoWidget;
		public UISprite _infoSprite;
		public UILabel _infoHeadline;
		public UILabel _infoDescription;
		public UISprite _swipeHand;
		public UISprite _swipeCircle;
		public UISprite _swipeDot;
		public UISprite _tooltipHP;
		public UISprite _tooltipGP;
		public UISprite _tooltipSkill;
		public UISprite _tooltipPlayer;
		public UIButton[] _buttons;
		public Vector2 _chestPosition;
		/// <summary>
		/// Offset from the swipe dot to the hand. It is added to the lerped hand position so the
		/// hand is drawn apart from the point it marks.
		/// </summary>
		private Vector3 _delta;
		/// <summary>
		/// True from a Next transition until 0.1 s after FadeInComplete. While it is true,
		/// FadeOutJumpToNextDisplay does not start another transition.
		/// </summary>
		private bool _isFadingIn = true;
		private TutorialModeClickMotion _clickMotion;
		private float _introTime;
		public InfoWidgetAnchors _infoLowerAnchors;
		public InfoWidgetAnchors _infoUpperAnchors;
		/// <summary>
		/// Slide factor where 0 means the lower anchors and 1 the upper ones. UpdateWidgetAnchors
		/// moves it toward the side chosen by _infoSlideToUpper.
		/// </summary>
		float _infoSlideLerp = 0.0f;
		bool _infoSlideToUpper = false;

		[System.Serializable]
		public class InfoWidgetAnchors
		{
			public float top;
			public float bottom;

			public void CopyFrom(InfoWidgetAnchors a)
			{
				top = a.top;
				bottom = a.bottom;
			}
		}

		/// <summary>
		/// Same lerp LateUpdate uses for the hand, but without the _delta offset.
		/// </summary>
		public Vector3 GetCurrentSwipePosition {
			get {
				return Vector3.Lerp(_fromPosition, _toPosition, _tPosition);
			}
		}

		public bool IsShowingQuiz {
			get {
				// Array.IndexOf returns -1 when the current index is not listed, so this is false
				// unless the index appears in the array.
				return Array.IndexOf<int>(_quizDisplayTextIndex, _currentDisplayTextIndex) >= 0;
			}
		}

		public bool ForceSlideToUpper {
			get {
				return Array.IndexOf<int>(_sildeToUpperDisplayTextIndex, _currentDisplayTextIndex) >= 0;
			}
		}

		public Vector3 GetDelta {
			get {
				return _delta;
			}
		}

		[System.Serializable]
		public class InfoTextDisplay
		{
			public string _localisationID;
			public string _spriteName;
			public Vector2 _playerPosition;
			public Vector2[] _monsterPositions;
		}

		void Awake()
		{
			_animator = GetComponent<Animator>();
			_clickMotion = GetComponentsInChildren<TutorialModeClickMotion>(true)[0];
		}

		void OnEnable()
		{
			SetTutorialMode(true);
			// _delta is captured only while its y is still zero, so later enables normally keep
			// the offset taken on the first one.
			if (_delta.y == 0.0f)
			{
				_delta = _swipeHand.transform.position - _swipeDot.transform.position;
			}
			ResetWidgetAnchors();
		}

		void OnDisable()
		{
			SetTutorialMode(false);
			// The lists are emptied here without removing their entries from the floor.
			_characters.Clear();
			_items.Clear();
			ResetWidgetAnchors();
		}

		public void UpdateInfoWidget()
		{
			_infoWidget.MarkAsChanged();
			_infoHeadline.MarkAsChanged();
			_infoDescription.MarkAsChanged();
			_infoSprite.MarkAsChanged();
		}

		public void UpdateTooltips()
		{
			var player = _tooltipPlayer.GetComponent<UISprite>();
			var playerSpriteSize = player.localSize;
			// Projects the player's world position to the screen and back into the UI camera. The
			// point is shifted up by a quarter of the tooltip sprite's height minus its width, the
			// same mapping WorldToUIPosition uses for the hand.
			Vector3 playerPosition = ModelToView.GetVector3(Game.Instance.GetFloorAdapter.GetPlayer.Position);
			Vector3 screen = UnityEngine.Camera.main.WorldToScreenPoint (playerPosition);
			screen.z = 0.0f;
			screen.y += 0.25f * (playerSpriteSize.y - playerSpriteSize.x);
			_tooltipPlayer.transform.position = UICamera.mainCamera.ScreenToWorldPoint(screen);

			_tooltipGP.MarkAsChanged();
			_tooltipHP.MarkAsChanged();
			_tooltipPlayer.MarkAsChanged();
			_tooltipSkill.MarkAsChanged();
		}

		public void UpdateSwipeAndPauseUIsActive(bool on)
		{
			NGUITools.SetActive(_swipeCircle.gameObject, on);
			NGUITools.SetActive(_swipeHand.gameObject, on);
			NGUITools.SetActive(_swipeDot.gameObject, on);
		}

		public void ProceedToNextInfoDisplay()
		{
			// Stepping past the last panel falls out of range in SetInfoText, which ends the
			// tutorial animation.
			SetInfoText(_currentDisplayTextIndex + 1);
		}

		public void SetSwipePositions(int2.DirectionName directionName)
		{
			DungeonFloor floor = Game.Instance.GetDungeonFloor;
			DungeonCharacter localPlayer = floor.GetLocalPlayer;
			int currentRoom = floor.GetRoomIndex (localPlayer._position);
			DungeonRoom room = floor.GetRooms [currentRoom];
			// The swipe starts at the current room's center and ends SwipeMotionScale tiles along
			// the direction, e.g. two tiles to the right of the center with the default scale of
			// 2.
			int2 roomCenter = room._position + room._size / 2;
			_direction = int2.GetDirection (directionName);

			_fromPosition = WorldToUIPosition (ModelToView.GetVector3 (roomCenter));
			_toPosition = WorldToUIPosition (ModelToView.GetVector3 (roomCenter + _direction * SwipeMotionScale));
			Vector3 diff = _toPosition - _fromPosition;
			// For an on-screen length of 0.1 this gives 0.1 * 50 - 1 = 4. LateUpdate's aspect
			// ratio then grows from 1 at t = 0 to 5 at t = 1.
			_aspectRatioByDistance = diff.magnitude * AspectRatioFactor - 1.0f;
			// Rotates the dot so its stretched length points along the swipe.
			var angle = Mathf.Rad2Deg * Mathf.Atan2 (diff.y, diff.x);
			_swipeDot.transform.rotation = Quaternion.Euler (0, 0, angle);

			_swipeDot.aspectRatio = 1;
			_swipeDot.SetDimensions (0, _swipeDot.height);
			_swipeCircle.MarkAsChanged ();
		}

		public void MovePlayer()
		{
			UpdateSwipeDelta(_direction);
		}

		public void ResetPlayerStats(int stage)
		{
			DungeonFloor floor = Game.Instance.GetDungeonFloor;
			DungeonCharacter localPlayer = floor.GetLocalPlayer;
			Player player = (Player)localPlayer._character;
			InfoTextDisplay info = _displayText[_currentDisplayTextIndex];
			// Player and monster positions are offsets from the origin of room 1, floored to tiles
			// by VectorToPosition.
			SetPlayerPosition(info._playerPosition);
			// Monsters and the chest from the previous step are removed before new ones are
			// spawned and recorded in _characters.
			RemoveMonstersAndItemsFromField();
			
			int2 roomPosition = floor.GetRooms[1]._position;
			
			CharacterTemplate.List characterList = MasterPool.CharacterTemplatePool.GetBestiaryByType("Maki");
			for (var i = 0; i < info._monsterPositions.Length; ++i)
			{
				var position = info._monsterPositions[i];
				// Each monster is a random template from the "Maki" bestiary.
				CharacterTemplate characterTemplate = characterList.GetRandomTemplate();
				int2 pos = roomPosition + VectorToPosition(position);
				DungeonCharacter character = floor.TutorialCreateCharacter(characterTemplate, pos);
				_characters.Add(character);
			}
            GameState.GameStateStack.State.Tutorial.SetTurnEnemyMove();

			// Stages are cumulative: each block runs for every stage at or above its threshold.
			// Stage 4 therefore applies all of them, and the tutorial state resumes only from
			// stage 2 on.
			if(stage >= 0)
			{
				player.Hitpoints.SetValue(2, 3);
				player.Hitpoints.Add(1);
			}
			
			if(stage >= 1)
			{
				player.Geniuspoints.SetValue(1, 3); 
				player.Geniuspoints.Add(-3);
			}
			
			if(stage >= 2)
			{
				player._dungeonSkills.Clear();
				player._questionSkills.Clear();
			}

			if(stage >= 3)
			{
				player.Geniuspoints.Add(3);
			}

			if(stage >= 4)
			{
				AddSkill(player);
			}
			
			if(stage >= 2) 
			{
				GameState.GameStateStack.State.Tutorial.Resume();
			}
		}

		public void ResetChestPosition()
		{
			DungeonFloor floor = Game.Instance.GetDungeonFloor;
			ItemTemplate.List chestList = MasterPool.ItemTemplatePool.GetItemsByType(Item.ItemType.MonsterChest);
			
			ItemTemplate chestTemplate = chestList[0];
			// Unlike player and monster positions, the chest position is not offset by room 1's
			// origin.
			int2 pos = VectorToPosition(_chestPosition);
			DungeonItem item = floor.TutorialCreateItem (chestTemplate, pos);
			_items.Add(item);
		}

		public void SetButtonPosition(int buttonIndex)
		{
			// The hand continues from the previous target, so consecutive button calls chain one
			// movement onto the next.
			_fromPosition = _toPosition;
			_toPosition = _buttons[buttonIndex].transform.position;
		}

		public void SendClickMessageToButton(int buttonIndex)
		{
			// A click is sent only to a button whose object is active in the hierarchy.
			if (_buttons [buttonIndex].gameObject.activeInHierarchy)
			{
				_buttons [buttonIndex].SendMessage ("OnClick");
			}
		}

		private IEnumerator FadeInCompleteCoroutine()
		{
			yield return new WaitForSeconds(0.1f);
			_isFadingIn = false;
		}

		public void FadeInComplete()
		{
            // The Index parameter selects the Animator state for the current panel.
            _animator.SetInteger("Index", _currentDisplayTextIndex);
            StartCoroutine(FadeInCompleteCoroutine());
			// Sets the slide target, and UpdateWidgetAnchors moves the widget there over 0.5 s.
			_infoSlideToUpper = IsShowingQuiz || ForceSlideToUpper;

		}

		public void FadeOutJumpToNextDisplay()
		{
			// During the intro there is nothing to clear, so only the SkipIntro trigger is set.
			if (_currentDisplayTextIndex == -1)
            {
            	_animator.SetTrigger("SkipIntro");
                    return;
            }

            RemoveMonstersAndItemsFromField();
            ClearQuiz();
            ClearUpgrade();
            // The Next transition fires only after fade-in has settled. A call made while still
            // fading in only clears the field, quiz and upgrade.
            if (_isFadingIn)
            {

            }
            else
            {
            	_isFadingIn = true;
            	_clickMotion._quiz.gameObject.SetActive(false);
                _animator.SetTrigger("Next");
                _animator.SetInteger("Index", -1);
            }
		}

		public void QuitTutorial()
		{
			RemoveMonstersAndItemsFromField();
			ClearQuiz();
			ClearUpgrade();
			
			// One more state is popped after any quiz or upgrade states have been popped by the
			// Clear calls.
			Game.GetGameStateStack.PopState();
			Game.Instance._skillPanelControl.HideAllSkillPanels();
		}

		public void ClearUpgrade()
		{
			bool active = _clickMotion._upgrade.gameObject.activeSelf;
			if(active)
			{
				GuiUpgradeRaw guiUpgradeRaw = _clickMotion._upgrade;
				guiUpgradeRaw.ResetView();
				// An open upgrade screen accounts for one game state.
				Game.GetGameStateStack.PopState();
			}
		}

		private void ClearQuiz()
		{
			bool active = _clickMotion._quiz.gameObject.activeSelf;
			if(active)
			{
				_clickMotion._quiz.GetComponent<GuiAbstractQuiz>().ResetView();
				_clickMotion._quiz.gameObject.SetActive(false);
				Game.Instance._visualEffectPool.ForceStopAllEffect("AttackSelection");
				// An active quiz accounts for two game states. Both are popped after the quiz view
				// is reset and the AttackSelection effects are stopped.
				Game.GetGameStateStack.PopState();
				Game.GetGameStateStack.PopState();
			}
		}

		public void AnimationFinished()
		{
			// Pops one game state. This is also reached when SetInfoText gets an out-of-range
			// index.
			Game.GetGameStateStack.PopState();
		}

		private void SetTutorialMode(bool on)
		{
			UpdateSwipeDelta(int2.zero);
			// Every enable and disable restarts at the intro index -1, with a 0.95 s intro timer
			// and a zero swipe delta.
			_currentDisplayTextIndex = -1;
			_animator.speed = 1.0f;
			_introTime = 0.95f;
		}

		private void SetInfoText(int displayTextIndex)
		{
			// An index outside the panel array, including one past the last panel, ends via
			// AnimationFinished instead of changing the text.
			if (displayTextIndex >= 0 && displayTextIndex < _displayText.Length)
			{
				InfoTextDisplay displayText = _displayText [displayTextIndex];
				// The header and description keys share the panel's localisation ID, suffixed with
				// ".header" and ".description".
				_infoHeadline.text = Localization.Get (displayText._localisationID + ".header");
				_infoDescription.text = Localization.Get (displayText._localisationID + ".description");
				_infoSprite.spriteName = displayText._spriteName;
				SetPlayerPosition(displayText._playerPosition);

				_currentDisplayTextIndex = displayTextIndex;
			}
			else
			{
				AnimationFinished();
			}
		}

		private int2 VectorToPosition(Vector2 position)
		{
			// Flooring maps, for example, (2.7, -0.2) to (2, -1).
			return new int2(Mathf.FloorToInt(position.x), Mathf.FloorToInt(position.y));
		}

		private void SetPlayerPosition(Vector2 position)
		{
			DungeonFloor floor = Game.Instance.GetDungeonFloor;
			DungeonCharacter localPlayer = floor.GetLocalPlayer;
			int2 roomPosition = floor.GetRooms [1]._position;
			
			floor.MoveCharacterToPosition(localPlayer, roomPosition + VectorToPosition(position));
		}

		private void AddSkill(Player player)
		{
			UpgradeAddDSFireRain upgradeFireRain = new UpgradeAddDSFireRain();
			upgradeFireRain.Init();
			upgradeFireRain.Apply(player);
		}
		
		private Vector3 WorldToUIPosition(Vector3 position)
		{
			var sprite = _swipeHand.GetComponent<UISprite>();
			var spriteSize = sprite.localSize;
			Vector3 screen = UnityEngine.Camera.main.WorldToScreenPoint (position);
			screen.z = 0.0f;
			// Shifts the point up by a quarter of the hand sprite's height minus its width, so a
			// 40×32 sprite moves up 0.25 * (40 - 32) = 2 screen units.
			screen.y += 0.25f * (spriteSize.y - spriteSize.x);
			
			return UICamera.mainCamera.ScreenToWorldPoint(screen);
		}

		private void UpdateSwipeDelta(int2 direction)
		{
			// Only a SwipeInputStyle accepts a tutorial swipe delta. With any other input style
			// this does nothing.
			SwipeInputStyle swipeInputStyle = GameState.GameStateStack.State.Tutorial.InputStyle as SwipeInputStyle;
			if(swipeInputStyle != null) 
			{
				swipeInputStyle.TutorialModeSetSwipeDelta(direction);
			}
		}

		private void RemoveMonstersAndItemsFromField()
		{
			if(_characters.Count > 0)
			{
				DungeonFloorAdapter adapterFloor = Game.Instance.GetFloorAdapter;
				DungeonFloor floor = Game.Instance.GetDungeonFloor;
				
				foreach(DungeonCharacter character in _characters)
				{
					// Defeated characters are skipped here, yet the list is still cleared
					// afterwards.
					if (!character._character.IsDefeated())
					{
						DungeonCharacterAdapter adapterCharacter = adapterFloor.GetCharacterAdapter (character._character);
						floor.RemoveCharacter (character._character);
						adapterCharacter.GetDungeonView.HideTweetingStars();
						MonoBehaviour.Destroy (adapterCharacter.GetDungeonView.gameObject);
					}
				}
				_characters.Clear();
			}

			if(_items.Count > 0)
			{
				DungeonFloor floor = Game.Instance.GetDungeonFloor;
				
				foreach(DungeonItem item in _items)
				{
					// A chest is picked up only if the floor still has items at its position.
					if(floor.HasItemsAtPosition (item._position))
					{
						item._item.InvokePickUpItem();
					}
				}
				_items.Clear();
			}
		}

		IEnumerator SlideInfoWidget() {
			yield return null;
		}

		void ResetWidgetAnchors() {
			_infoSlideLerp = 0f;
			_infoSlideToUpper = false;
			SetWidgetAnchors();
		}

		void SetWidgetAnchors() {
			InfoWidgetAnchors a = new InfoWidgetAnchors();
			a.top = Mathf.Lerp(_infoLowerAnchors.top, _infoUpperAnchors.top, _infoSlideLerp);
			a.bottom = Mathf.Lerp(_infoLowerAnchors.bottom, _infoUpperAnchors.bottom, _infoSlideLerp);
			// Anchors the widget to the top of its target (relative 1), using the lerped absolute
			// offsets.
			_infoWidget.topAnchor.Set(1, a.top);
			_infoWidget.bottomAnchor.Set(1, a.bottom);
		}

		void UpdateWidgetAnchors() {
			// Nothing to do once the factor already sits at the target end.
			if (_infoSlideToUpper && _infoSlideLerp >= 1f) return;
			if (!_infoSlideToUpper && _infoSlideLerp <= 0f) return;

			const float SLIDE_DUR = 0.5f;
			const float SLIDE_SPEED = 1f / SLIDE_DUR;
			float delta = Time.deltaTime * SLIDE_SPEED;
			// At 60 fps each step is 2/60 ≈ 0.033, so a full slide takes about 30 frames (0.5 s).
			// Clamp01 keeps the factor within [0, 1].
			_infoSlideLerp = Mathf.Clamp01(_infoSlideLerp + (_infoSlideToUpper ? delta : -delta));
			
			SetWidgetAnchors();
		}

		private void LateUpdate()
		{
			UpdateWidgetAnchors();
			
			if (_currentDisplayTextIndex == -1)
            {
            	// After 0.95 s on the intro index, SkipIntro is triggered, and it is set again
            	// every frame until the index leaves -1.
            	_introTime -= Time.deltaTime;
                if (_introTime < 0)
                {
                	_animator.SetTrigger("SkipIntro");
                }
            }
            
            if (_tPosition >= 0.0f && _tPosition <= 1.0f)
            {
				_swipeHand.transform.position = Vector3.Lerp (_fromPosition, _toPosition, _tPosition) + _delta;
				// The dot's center moves at half the hand's rate, staying midway between
				// _fromPosition and the lerped point. Its aspect ratio grows by
				// _aspectRatioByDistance * t at the same time.
				_swipeDot.transform.position = Vector3.Lerp (_fromPosition, _toPosition, 0.5f * _tPosition);
				_swipeCircle.transform.position = _fromPosition;
				_swipeDot.aspectRatio = 1.0f + _aspectRatioByDistance * _tPosition;
				_swipeDot.SetDimensions(0, _swipeDot.height);
				_swipeCircle.MarkAsChanged ();
			}
		}
	}
}
