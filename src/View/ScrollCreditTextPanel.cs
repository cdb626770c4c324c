/*
 * A ScrollTextPanel with three buttons stacked below the scrolling text, each of which opens its
 * own configured address.
 */
using UnityEngine;

namespace View
{
[RequireComponent(typeof(SpringPanel))]
public class ScrollCreditTextPanel : ScrollTextPanel
{
  public UIButton _website;			public string _websiteAddress;
  public UIButton _facebook;		public string _facebookAddress;
  public UIButton _twitter; 		public string _twitterAddress;
  public float	  _offset;
  
  /// <summary>
  /// Reruns the base setup, then stacks the buttons downward. With a label height of 300 and an
  /// _offset of 20, the first button sits at -320, and a 40-high first button puts the second at
  /// -360.
  /// </summary>
  public void OnEnableInvoke()
  {
	Awake();
    OnEnable();
	float height = -_label.localSize.y - _offset;
    _website.transform.localPosition = new Vector3(0, height, 0);
    height -= _website.GetComponent<UIWidget>().localSize.y;
    _facebook.transform.localPosition = new Vector3(0, height, 0);
    height -= _facebook.GetComponent<UIWidget>().localSize.y;
    _twitter.transform.localPosition =  new Vector3(0, height, 0);
  }
  
  public void OnButtonPressed()
  {
    if (UIButton.current == _website)
    {
      Application.OpenURL(_websiteAddress);
    }
    else if (UIButton.current == _facebook)
    {
      Application.OpenURL(_facebookAddress);
    }
    else if (UIButton.current == _twitter)
    {
      Application.OpenURL(_twitterAddress);
    }
  }
}

}
