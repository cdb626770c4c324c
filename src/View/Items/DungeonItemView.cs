/*
 * Shows or hides its own GameObject; isEnabled reports activeSelf, so the parents' state is
 * ignored.
 */
using UnityEngine;
using View;

namespace View.Items
{

public class DungeonItemView : MonoBehaviour
{
	public bool isEnabled {get{return gameObject.activeSelf;}}
  
	public void EnableRenderer(bool enabled)
	{
	  gameObject.SetActive(enabled);
	}

}

} // namespace View.Items
