/*
 * Switches between a dungeon skill panel and a quiz skill panel with a flip effect, and plays two
 * effect groups on top of them: one for a skill being taken away and one for a genius point being
 * gained. The flip runs as a coroutine kept in _coroutine, so a new flip can stop an old one. The
 * effects chain Go tweens whose onComplete callbacks run the next step, and several tweens with no
 * properties serve only as delays. Start must run Init on both groups before any effect plays.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using Model.RPG.Characters;
using Model.RPG.Characters.Skills;
using Model.Quiz;
using Core;
using Events;
using Gui.Combat;
using Gui.Quiz;
using Gui;

namespace View
{
public class SkillPanelController : MonoBehaviour
{

	public GuiDungeonSkills _dungeonSkills;
	public GuiQuizSkills _questionSkills;
	public float _flipSkillDuration = 0.2f;
	
	private IEnumerator _coroutine;
	
	[System.Serializable]
	public class AnimationGroup
	{
		public GameObject aura;
		public UIWidget icon;
		private View.VisualEffects.ViewFollowGameObject vfx;
		private TweenAlpha alpha;
		
		/// <summary>
		/// Caches the optional follow effect on the aura and the alpha tween on the icon; the show
		/// methods touch them only when they were found.
		/// </summary>
		public void Init()
		{
			vfx = aura.GetComponent<View.VisualEffects.ViewFollowGameObject>();
			if (vfx != null)
			{
				vfx.InitParticles();
			}
			alpha = icon.GetComponent<TweenAlpha>();
		}
		public void ShowAnimationParts(bool show)
		{
			// Toggles the aura, its parent, the icon's parent and the icon. The icon scale is
			// reset here because the genius effect shrinks it to zero.
			aura.SetActive(show);			
			aura.transform.parent.gameObject.SetActive(show);  //sprite			
			icon.transform.parent.gameObject.SetActive(show);	//icon
			icon.transform.gameObject.SetActive(show);			//alpha				
			icon.transform.localScale = Vector3.one;
			if (show && alpha != null)
			{
				alpha.enabled = false;
				icon.alpha = 1f;
			}
		}
		public void ShowAnimation(bool show, float time)
		{
			if (vfx != null)
			{
				vfx.SetParticleLoops(show);
			}
			if (show)
			{
				ShowAnimationParts(show);			
			}
			else
			{
				if (alpha != null)
				{
					alpha.duration = time;
					alpha.enabled = true;
					alpha.ResetToBeginning();
					alpha.PlayForward();
				}
				// A tween with no properties acts as a timer of length time, after which the parts
				// are hidden and the dungeon panel is flipped back in.
				Go.to(aura, time,
					new GoTweenConfig()
					.onComplete(x=>
				{
					ShowAnimationParts(show);									
					Game.Instance._skillPanelControl.FlipToQuestionSkillPanel(false);
				})				
				);
			}
		}
	}
	public AnimationGroup _shiny;
	public AnimationGroup _steal;
	
	public Gui.Bar.GuiStepProgressBar _geniusBar;
	
	public float _fadeOutTime = 1f;
	
	void Start()
	{
      _shiny.Init();
      _steal.Init();
	}
	
	public void ShowDungeonSkillPanel()
	{
      ShowSkillPanels(true);
	}
	
	public void ShowQuestionSkillPanel()
	{
      ShowSkillPanels(false);
	}
  
	public void HideAllSkillPanels()
	{
      if (_coroutine != null) StopCoroutine(_coroutine);
      NGUITools.SetActive(_dungeonSkills.gameObject, false);
      NGUITools.SetActive(_questionSkills.gameObject, false);

      SetChildScale(_dungeonSkills._skillsConsole.transform, Vector3.one);
      SetChildScale(_questionSkills._skillsConsole.transform, Vector3.one);

    }

	
	public void FlipToQuestionSkillPanel(bool toQuestionSkill)
	{
      // Stopping an earlier flip midway would leave children squashed, so the children of both
      // consoles are set back to full scale first.
      if (_coroutine != null) 
      {
      	StopCoroutine(_coroutine);
      	SetChildScale(_dungeonSkills._skillsConsole.transform, Vector3.one);
      	SetChildScale(_questionSkills._skillsConsole.transform, Vector3.one);
      }
      _coroutine = FlipToQuestionSkillPanelCo(toQuestionSkill);
      StartCoroutine(_coroutine);
	}
	
	  
	public void ResetSkillPanels()
	{
      _dungeonSkills.ResetView();
      _questionSkills.ResetView();
	}
	

	public void RemoveSkill(Player player, bool questionSkill, Player.ERemoveSkillPosition last)
	{
      GuiDungeonSkills toGo = questionSkill ? _questionSkills : _dungeonSkills;
      FlipToQuestionSkillPanel(questionSkill);
      
	  // Waits one flip duration so the target panel is showing before the skill is removed.
	  Go.to(toGo, _flipSkillDuration, new GoTweenConfig()
		.onComplete(x=>
	  {
		// The last parameter says which skill is taken.
		AbstractSkill ri = player.RemoveSkill(questionSkill, last);
		bool skillRemoved = ri != null;
		if (skillRemoved)
		{
		_steal.aura.transform.position = skillRemoved ? toGo.GetPositionOfSkill(ri.AssetName) : toGo.GetNextPosition();
		_steal.ShowAnimation(true, _fadeOutTime);
		Go.to(toGo, 0.5f, new GoTweenConfig()
		   .onComplete(y=>
		   {
		   	 _steal.ShowAnimation(false, _fadeOutTime);
		   })
		  );
		}
	      Vector3 source = _steal.icon.transform.position;
	      Vector3 target = _steal.aura.transform.position;
	      Vector3 down = source;
	      // The icon path runs from a point at the source height, with x chosen at random between
	      // source and target, to the aura and back to that point.
	      down.x = Random.Range(source.x, target.x);
	      GoSpline spline = new GoSpline(new Vector3[]{down, target, down});
	      Go.to(_steal.icon.transform, 1f, new GoTweenConfig().positionPath(spline)
	      .onComplete(z=>
	      {
	       toGo.ResetView();
		   Go.to(toGo, _flipSkillDuration, new GoTweenConfig()
 		   .onComplete(w=>
 		   {
	         // Only the quiz panel is flipped back, because the dungeon panel is already the one
	         // showing.
	         if (questionSkill)  Game.Instance._skillPanelControl.FlipToQuestionSkillPanel(!questionSkill);
	         _steal.icon.transform.position = source;
 		   }));
	      }));
	  }));
	}
	
	public void AddOneGeniusPoint(Player player, Gui.Quiz.GuiAbstractQuiz quiz)
	{
      FlipToQuestionSkillPanel(false);
      UIButton answer = quiz.GetCorrectAnswerButton();
      bool good = (answer != null);
      
      if (good)
      {
	    _shiny.icon.GetComponent<UISprite>().spriteName = "GeniusAdd";
	    _shiny.icon.transform.position = answer.transform.position;
	    	_shiny.ShowAnimation(true, _flipSkillDuration);
      
      	// The bar slot is the current point count, capped one below Max: with a Max of 5 and 5
      	// points, the icon flies to slot 4.
      	int index = player.Geniuspoints.Current;
      	if (player.Geniuspoints.Current == player.Geniuspoints.Max) index -=1;
      	Vector3 targetPos = _geniusBar.GetPositionOf(index);
	    Go.to(_shiny.icon.transform, 0.375f, new GoTweenConfig()
	    .position(targetPos)
	    .onComplete(x=>
	    {
		   player.Geniuspoints.Add(+1);
		   Go.to(_shiny.icon.transform, 0.1875f, new GoTweenConfig()
		   .scale(new Vector3(0f, 0f, 0f))
		   .onComplete(y=>
		   {
	         _shiny.ShowAnimation(false, _flipSkillDuration);
		   }));
	    }));
      }
	}
  
  private IEnumerator FlipToQuestionSkillPanelCo(bool toQuestion)
  {
    GuiDungeonSkills fromGo = toQuestion ? _dungeonSkills : _questionSkills;
    GuiDungeonSkills toGo = toQuestion ? _questionSkills : _dungeonSkills;
    Transform from = fromGo._skillsConsole;
    Transform to = toGo._skillsConsole;
    
    // If the target is already showing and the source is hidden, no flip is needed.
    if (toGo.gameObject.activeSelf && !fromGo.gameObject.activeSelf)
    {
      _coroutine = null;
      yield break;
    }
    
    ShowSkillPanels(toQuestion);

	float t = 1f;
	bool flip = true;
	
    // t falls from 1 to 0 over _flipSkillDuration. With 0.2 seconds, t at 0.75 squashes the source
    // children to height 0.5, and t at 0.25 grows the target children to 0.5.
    while(t > 0f)
	{
		t-=Time.deltaTime/_flipSkillDuration;
		if (t > 0.5f)
		{
			// The 0.02 floor keeps the vertical scale above zero.
			float s = Mathf.Clamp(2 * (t-0.5f), 0.02f, 1f);
      		SetChildScale(from, new Vector3(1, s, 1));
		}
		else
		{
          if (flip)
          {
            flip = false;
	        // ShowSkillPanels takes true for the dungeon panel, so the target panel swaps in at
	        // the midpoint.
	        ShowSkillPanels(!toQuestion);
          }
			float s = Mathf.Clamp(1f - 2 * t, 0.02f, 1f);
      		SetChildScale(to, new Vector3(1, s, 1));
		}
		yield return new WaitForEndOfFrame();
	}
    SetChildScale(from, Vector3.one);
    SetChildScale(to, Vector3.one);
    _coroutine = null;
    
  }
  
  void SetChildScale(Transform parent, Vector3 scale)
  {
  	  // Only direct children are scaled, not the console transform itself.
  	  for(int c = 0; c < parent.childCount; c++)
	  {
	    parent.GetChild(c).localScale = scale;
	  }
  }
  
  private void ShowSkillPanels(bool dungeonSkill)
  {
    NGUITools.SetActive(_dungeonSkills.gameObject, dungeonSkill);
    NGUITools.SetActive(_questionSkills.gameObject, !dungeonSkill);
  }
  
  void Update()
  {
  }
}
}
