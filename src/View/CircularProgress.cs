/*
 * Drives a sprite's radial fill. Setting Progress writes the fill directly, while a negative
 * Progress makes Update cycle the fill without end.
 */
using UnityEngine;
namespace View
{
    public class CircularProgress: MonoBehaviour 
    {
        public UISprite _circleSprite;
        private float _progress;
 
        public float Progress 
        { 
            get 
            {
                return _progress;
            } 
            set 
            {
                _progress = value;
                _circleSprite.fillAmount = value;
            } 
        }

        void OnEnable()
        {
            _circleSprite.fillAmount = 0;
        }

        void Update()
        {
            // The fill wraps around: at 0.98, a 0.05 s frame gives 1.03, which is stored as 0.03,
            // so one turn takes about one second.
            if (_progress < 0)
            {
                float fill = _circleSprite.fillAmount + Time.deltaTime;
                if (fill > 1)
                    fill -= 1;
                _circleSprite.fillAmount = fill;
            }
        }
    }
}
