/*
 * Fades out a renderer's particle material. _time counts down each frame, and in its last half
 * second the tint alpha equals the time left, e.g. 0.3 at 0.3 s; once it drops below zero the
 * component disables itself.
 */
using UnityEngine;

namespace View.VisualEffects
{
    public class FadeOutAlphaBlend : MonoBehaviour 
    {
        public Material _material;
        public Color    _color;
        public float _time = 1.0f;

        void Awake()
        {
            _material = renderer.material;
            _material.shader = Shader.Find("Particles/Alpha Blended");
            _color = _material.GetColor("_TintColor");
        }

        void Update()
        {
            _time -= Time.deltaTime;
            if(_time < 0) enabled = false;

            if(_time <= 0.5f)
            {
                _color.a = _time;
                _material.SetColor("_TintColor", _color);
            }
        }
    }
}
