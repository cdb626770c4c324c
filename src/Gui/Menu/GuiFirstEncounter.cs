/*
 * Shows newly met monsters one at a time, taking each from the queue in _monsterEncountered.
 * ResetView takes the head of the queue, spawns its graphic under _characterHook, fills in the
 * name, description and stats, and fades the panel and the model in. The OK button either shows
 * the next queued monster or fades out and pops the game state. During each fade the model's
 * renderers use a shared alpha shader. Their own shaders are kept in _shader in renderer order and
 * put back once the fade-in ends.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using Model.RPG.Characters;
using UnityEngine;
using View;
using View.Characters;
using View.VisualEffects;

namespace Gui.Menu
{
	public class GuiFirstEncounter : AbstractGuiPanel
	{
		public Transform				_characterHook;
		public UILabel					_characterName;
		public UILabel					_characterDescription;
		public UILabel					_characterStats;
		public float					_localScale;
		public List<Character>			_monsterEncountered		= new List<Character>();

		public float					_fadeTime				= 0.25f;
		public float					_fadeInDelay			= 0.1f;
		
		private static string STR_IDLE = "idle";
		private static int ID_IDLE = Animator.StringToHash(STR_IDLE);
		
		private Renderer[]				_assetRenderers;
		private Shader[]				_shader;

		public override void ResetView()
		{
			// With nothing queued there is nothing to show, so the panel leaves at once by popping
			// its state.
			if (_monsterEncountered.Count == 0)
			{
				Game.GetGameStateStack.PopState();
				return;
			}
		
			// destroy old assets
			for (int i=0; i<_characterHook.childCount; i++)
			{
				// Unity defers Destroy to the end of the frame, so childCount stays the same
				// during the loop and every old child is reached by index.
				Destroy(_characterHook.GetChild(i).gameObject);
			}
			
			// create the new monster
			Character			character	= _monsterEncountered[0];
			string				graphicID	= character._internalTemplate._attr._assetID;
			// The monster is removed before spawning, so OnOkButtonPressed sees only the monsters
			// still waiting.
			_monsterEncountered.RemoveAt(0);
			GraphicAssetPool	pool		= Adapter.Characters.MasterDungeonCharacterAdapter.CharacterAssetPool;
			GameObject			asset		= pool.CreateGraphicAssetByID(graphicID);
			asset.transform.parent		= _characterHook.transform;
			asset.transform.localPosition	= Vector3.zero;
			asset.transform.localScale		= _localScale * Vector3.one;

			// add some cool character rotation
			Rotate				rotate		= asset.AddComponent<Rotate>();
			// The negative speed turns the model the opposite way to a positive one.
			rotate._speed					= -0.2f;
			
			// play a bit
			Animator anim = asset.GetComponent<Animator>();
			if (null != anim)
			{
				anim.SetTrigger(ID_IDLE);
			}
			
			
			// prepare alpha shader for fading
			_assetRenderers				= asset.GetComponentsInChildren<Renderer>();
			_shader						= new Shader[_assetRenderers.Length];
			// Renderers are switched to this alpha shader with colour alpha 0, so the model stays
			// invisible until FadeInCoroutine raises the alpha.
			Shader						uShader = Shader.Find("Dungenious/UnlitAlpha");
			int index = 0;
			foreach (Renderer rend in _assetRenderers)
			{
				// Each original shader is stored at the same index as its renderer, because
				// FadeInCoroutine restores them by walking both arrays in step.
				_shader[index++] = rend.material.shader;
				rend.material.shader	= uShader;
				Color col					= rend.material.color;
				col.a = 0;
				rend.material.color			= col;
			}
			
			// The model is moved onto the hook's layer so the camera that draws this panel also
			// renders it.
			NGUITools.SetLayer(asset, _characterHook.gameObject.layer);
			_characterName.text				= character.Name;

			string dropID					= "monster." + graphicID;
			string charNameID				= dropID + ".name";
			string charName					= Localization.Get(charNameID);
			string statFormat				= StatsStringFormat();
			// A lookup that returns its own key means the monster has no localized entry. In that
			// case the name stays character.Name, the description is a generic text and every stat
			// shows as a question mark.
			if (charName == charNameID)
			{
				_characterName.text			= character.Name;
				_characterDescription.text	= Localization.Get("monster.nodescription");
				_characterStats.text		= string.Format(statFormat, "???", "?", "?", "?");
			}
			else
			{
				_characterName.text			= Localization.Get(charNameID);
				_characterDescription.text	= Localization.Get(dropID + ".description");
				int hp						= character.Hitpoints.Max;
				// The format slots are {0} max hitpoints, {1} normal damage, {2} critical damage
				// and {3} speed truncated to an int.
				int damageMin				= character.Damage._normal;
				int damageMax				= character.Damage._critical;
				int spd						= (int)character._internalTemplate._attr._speed;
				_characterStats.text		= string.Format(statFormat, hp, damageMin, damageMax, spd);
			}

			// The parent is activated before StartCoroutine, because Unity cannot start a
			// coroutine on an inactive object.
			gameObject.transform.parent.gameObject.SetActive(true);
			_uiPanel.alpha					= 0;
			StartCoroutine(FadeInCoroutine());
		}

		public void OnOkButtonPressed()
		{
			if (_monsterEncountered.Count > 0)
			{
				ResetView();
			}
			else
			{
				StartCoroutine(FadeOutCoroutine());
			}
		}

		/// <summary>
		/// Builds the stats format by replacing each $token in "monster.stats" with the localized
		/// "skill."+token label plus ":[size] [/size]", keeping the text between tokens. The
		/// placeholders must come from the template text. Example: "$hp {0} $dmg {1}" becomes
		/// "Lhp:[size] [/size]{0} Ldmg:[size] [/size]{1}", where Lhp and Ldmg are the localized
		/// labels.
		/// </summary>
		protected string StatsStringFormat()
		{
			string		format			= Localization.Get("monster.stats");
			int			pos				= format.IndexOf('$');
			string		numFormat		= format.Substring(0, pos);

			while (pos >= 0)
			{
				// The space after the token at pos ends it; without one the token runs to the end
				// of the string.
				int nextpos				= format.IndexOf(' ', pos);
				string loca				= format.Substring(pos + 1, (nextpos > 0 ? nextpos : format.Length) - pos - 1);

				string loc				= Localization.Get("skill." + loca);
				string textField		= loc + ":[size] [/size]";
				numFormat				+= textField;

				if (nextpos > 0)
				{
					// pos is measured from nextpos, and format is then cut to start at the next
					// '$'. pos is reset to 0, so the next pass scans the shortened string from its
					// start.
					pos					= format.Substring(nextpos).IndexOf('$');
					int length			= (pos < 0 ? format.Length - nextpos : pos) - 1;
					numFormat			+= format.Substring(nextpos + 1, length);
					format				= format.Substring(nextpos + pos);
					if (pos > 0)
					{
						pos				= 0;
					}
				}
				else
				{
					pos					= -1;
				}
			}
			return numFormat;
		}
		
		IEnumerator FadeInCoroutine()
		{
			yield return new WaitForSeconds(_fadeInDelay);
			// Each frame raises alpha by deltaTime/_fadeTime and copies it to the renderers. With
			// 0.25 s at 60 fps that is about 0.067 per frame, or roughly 15 frames.
			while (_uiPanel.alpha < 1)
			{
				_uiPanel.alpha				= _uiPanel.alpha + (Time.deltaTime / _fadeTime);
				foreach (Renderer rend in _assetRenderers)
				{
					Color col				= rend.material.color;
					col.a					= _uiPanel.alpha;
					rend.material.color		= col;
				}
				yield return new WaitForEndOfFrame();
			}

			// The original shaders go back only after the fade has finished, matched by index to
			// _assetRenderers.
			int idx = 0;
			foreach (Renderer rend in _assetRenderers){
				rend.material.shader = _shader[idx++];
            }
			
			yield return null;
		}
		
		IEnumerator FadeOutCoroutine()
		{
			// prepare alpha shader for fading out
			Shader						replace = Shader.Find("Dungenious/UnlitAlpha");
			foreach (Renderer rend in _assetRenderers)
			{
				rend.material.shader	= replace;
			}
			
			while (_uiPanel.alpha > 0)
			{
				_uiPanel.alpha				= _uiPanel.alpha - (Time.deltaTime / _fadeTime);
				foreach (Renderer rend in _assetRenderers)
				{
					Color col				= rend.material.color;
					col.a					= _uiPanel.alpha;
					rend.material.color		= col;
				}
				yield return new WaitForEndOfFrame();
			}
			Game.GetGameStateStack.PopState();
			yield return null;
		}
	}
}
