/*
 * Holds the question and answer quiz buttons of one entry for other code to reach.
 */
using UnityEngine;
using Gui.Quiz;

namespace Gui
{
public class GuiQuestionAnswerEntry : MonoBehaviour
{
	public GuiQuizButton _questionButton;
	public GuiQuizButton _answerButton;
}
}
