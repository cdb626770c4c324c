/*
 * Shows a value as a row of discrete sprites, one per point up to the sprite count. Current points
 * use the foreground sprite, points up to Max use the background sprite, and the rest are hidden.
 * The border sprites switch names to mark an empty or full bar. The right border is re-anchored to
 * the last visible sprite when the visible maximum changes. Position getters let callers find
 * where a given point is drawn.
 */
using UnityEngine;

namespace Gui.Bar
{
    public class GuiStepProgressBar : AbstractUpdateView
    {
        public UISprite[] _sprites;
        public UISprite _leftBorderSprite;
        public UISprite _rightBorderSprite;
        
        /// <summary>
        /// Holds the right border's four anchor points, captured on first use. Their relative and
        /// absolute values are reused when the border is attached to another sprite.
        /// </summary>
        private UIRect.AnchorPoint[] _anchor;
        private int _displayNumber = 0;
        
        public string _foregroundSpriteName = string.Empty;
        public string _backgroundSpriteName = string.Empty;

        #region PROPERTIES

        private Adapter.Characters.DungeonCharacterAdapter GetPlayer
        {
            get { return Core.Game.Instance.GetFloorAdapter.GetPlayer; }
        }
        #endregion PROPERTIES

        /// <summary>
        /// Runs its body once, and does nothing without a right border.
        /// </summary>
        private void SetAnchor()
        {
            if (_anchor == null && _rightBorderSprite != null)
            {
                _anchor = new UIRect.AnchorPoint[4];
                _anchor[0] = _rightBorderSprite.leftAnchor;
                _anchor[1] = _rightBorderSprite.rightAnchor;
                _anchor[2] = _rightBorderSprite.topAnchor;
                _anchor[3] = _rightBorderSprite.bottomAnchor;
            }
        }

        public override void ResetView()
        {
        }

        /// <summary>
        /// Values above the sprite count are capped. With Current 3, Max 5 and 8 sprites, sprites 0
        /// to 2 are foreground, 3 and 4 are background, and 5 to 7 are hidden.
        /// </summary>
        public void Reset(MathExtension.ValueClampMax value)
        {
            int c = Mathf.Min(value.Current, _sprites.Length);
            int m = Mathf.Min(value.Max, _sprites.Length);
            int i = 0;
            for (; i < c; ++i)
            {
                _sprites[i].gameObject.SetActive(true);
                _sprites[i].spriteName = _foregroundSpriteName;
            }
            for (; i < m; ++i)
            {
                _sprites[i].gameObject.SetActive(true);
                _sprites[i].spriteName = _backgroundSpriteName;                
            }
            for (; i < _sprites.Length; ++i)
            { 
                _sprites[i].gameObject.SetActive(false);
            }

            // The border sprites follow Current; the right border is only re-anchored when the
            // visible maximum changes.
            bool maxChanged = _displayNumber != m;
            _displayNumber = m;
            
            SetAnchor();

            if (_leftBorderSprite != null)
            {
                // The left border uses the plain name only when no point is filled.
                _leftBorderSprite.spriteName = c == 0 ? "GeniusBarBorder" : "GeniusBarLeftBorder";
            }
            if (_rightBorderSprite != null)
            {
                // The right border uses its end name only when Current reaches the visible Max, as
                // with 5 of 5.
                _rightBorderSprite.spriteName = (c != m) ? "GeniusBarBorder" : "GeniusBarRightBorder";
                if (_anchor != null && maxChanged && m > 0)
                {

                    // Attaches the right border to the last visible sprite. A Max of 0 shows none,
                    // so the border stays where it was.
                    _rightBorderSprite.leftAnchor.Set(_sprites[m - 1].transform, _anchor[0].relative, _anchor[0].absolute);
                    _rightBorderSprite.rightAnchor.Set(_sprites[m - 1].transform, _anchor[1].relative, _anchor[1].absolute);
                    _rightBorderSprite.topAnchor.Set(_sprites[m - 1].transform, _anchor[2].relative, _anchor[2].absolute);
                    _rightBorderSprite.bottomAnchor.Set(_sprites[m - 1].transform, _anchor[3].relative, _anchor[3].absolute);

                    _rightBorderSprite.ResetAndUpdateAnchors();
                    _rightBorderSprite.UpdateAnchors();
                }
            }
        }

        /// <summary>
        /// Ignores delta and changed and redraws the whole bar from the new value.
        /// </summary>
        public void OnPointsChanged(MathExtension.ValueClampMax value, int delta, int changed)
        {
            Reset(value);
        }

        /// <summary>
        /// Indexes past the end are clamped to the last sprite.
        /// </summary>
        public Vector3 GetPositionOf(int index)
        {
            if (index >= _sprites.Length)
            {
                index = _sprites.Length - 1;
            }
            return _sprites[index].transform.position;
        }

        /// <summary>
        /// Returns the slot just after the visible maximum, clamped to the last sprite. With a
        /// maximum of 5 and 8 sprites, that is sprite 5. With a maximum of 8, it is sprite 7.
        /// </summary>
        public Vector3 GetNextPosition()
        {
            int displayNumber = _displayNumber;
            if (_displayNumber >= _sprites.Length)
            {
                displayNumber = _sprites.Length - 1;
            }
            return _sprites[displayNumber].transform.position;
        }

        /// <summary>
        /// Returns the second sprite's position, so at least two sprites are required.
        /// </summary>
        public Vector3 GetCenterPosition()
        {
            return _sprites[1].transform.position;
        }
    }
}
