/*
 * Extends GuiButton to show a quiz media item. An image gets a texture with an outlined label at
 * the bottom; without an image the label is centred with a shadow. A faint speaker sprite marks
 * items with audio; it is built once on first need and afterwards only toggled. PlayAudio plays
 * the clip through the game's quiz audio source and reports whether anything played.
 */
using Core;
using Model.Quiz;
using UnityEngine;
using MathExtension;

namespace Gui
{
public class GuiMediaButton : GuiButton
{
	public QuizMediaCompound _media;
	public UITexture _texture;
	protected UISprite _playAudioSign;

	public void SetLabel(QuizMediaCompound item)
	{
		_media = item;
		ShowMedia();
	}

	public void HideMedia()
	{
		SetLabel(string.Empty);
		if (_media.HasImage)
		{
			_texture.gameObject.SetActive(false);
		}
	}

	public void ShowMedia()
	{
		if (_media.HasImage)
		{
			SetTexture(_media.Image);
			SetLabel(_media.Text);
		}
		else
		{
			ResetTexture();
			SetLabel(_media.Text);
		}

		if (_media.HasAudio && _media.Audio != null)
		{
			if (_playAudioSign == null)
			{
				SetPlayAudioSign();
			}

			NGUITools.SetActive(_playAudioSign.gameObject, true);
		}
		else if (_playAudioSign != null)
		{
			NGUITools.SetActive(_playAudioSign.gameObject, false);
		}
	}

	public bool PlayAudio()
	{
		if (_media.HasAudio && _media.Audio != null)
		{
			AudioSource player = Game.Instance.GetQuizAudioSource;
			player.volume = Game.MediaVolume;
			player.PlayOneShot(_media.Audio);
			return true;
		}

		return false;
	}

	void SetPlayAudioSign()
	{
		GameObject go = new GameObject("play");
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.layer = gameObject.layer;
		_playAudioSign = go.AddComponent<UISprite>();
		_playAudioSign.atlas = _sprite.atlas;
		_playAudioSign.spriteName = "AudioVolume1";
		_playAudioSign.depth = _sprite.depth + 10;
		_playAudioSign.color = new Color(1, 1, 1, 0.275f);
		int2 imageSize = new int2(_sprite.width, _sprite.height);
		int2 soundSize = new int2(80, 80);
		// Anchors the 80×80 sign to the right edge, 12 above the bottom. For example, a 200×100
		// button gives left 120, bottom 12, right 0 and top -8, which leaves exactly 80 by 80.
		_playAudioSign.SetAnchor(gameObject, imageSize.x - soundSize.x, 12, 0, 12 + soundSize.y - imageSize.y);
		_playAudioSign.depth = 50;
	}

	void SetTexture(Texture2D image)
	{
		_texture.fixedAspect = true;
		_texture.gameObject.SetActive(true);
		_texture.mainTexture = image;
		_texture.alpha = 1;
		// Sizes the texture to the image's pixel size, with the aspect ratio held fixed.
		_texture.SetDimensions(image.width, image.height);
		_label.pivot = UIWidget.Pivot.Bottom;
		_label.effectStyle = UILabel.Effect.Outline8;
		_label.effectDistance = new Vector2(3, 3);
	}

	void ResetTexture()
	{
		_texture.gameObject.SetActive(false);
		_label.pivot = UIWidget.Pivot.Center;
		_label.effectStyle = UILabel.Effect.Shadow;
		_label.effectDistance = new Vector2(3, 3);
	}
}
}
