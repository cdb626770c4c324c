/*
 * Builds the quiz pages and the panels shown around them. The one-of-four and matching pages each
 * get their answer buttons, then the shared QuizPage setup. They are handed, in that order, to the
 * quiz state, which is registered with only the hud as its panel. The new-cards and
 * first-encounter panels are built afterwards and registered with their own states.
 */
using Core;
using GameState;
using Gui;
using Gui.Menu;
using UnityEngine;
using static Host.SceneBuilder;

namespace Host
{
    /// <summary>The quiz pages, the new-cards and first-encounter panels.</summary>
    public partial class Scene
    {
        private void BuildQuizStates(GameStates states, GuiEmptyPanel hud)
        {
            Gui.Quiz.OneOfFour.GuiOneOfFourQuiz oneOfFour = Panel<Gui.Quiz.OneOfFour.GuiOneOfFourQuiz>("OneOfFourQuiz");
            oneOfFour._id = "OneOfFourQuiz";
            // The buttons and their positions share index i, so the two arrays must keep the same
            // length of four.
            oneOfFour._answerButtons = new Gui.Quiz.GuiQuizButton[4];
            oneOfFour._answerButtonPositions = new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                // All four answers call the same handler. The GuiQuizButton added to each is what
                // the page's array holds.
                UIButton button = Named(Button(oneOfFour.transform, oneOfFour, "OnAnswerButtonPressed"), "Answer" + i);
                oneOfFour._answerButtons[i] = button.gameObject.AddComponent<Gui.Quiz.GuiQuizButton>();
                // The position set next goes into both the button and _answerButtonPositions. For
                // example, i = 0 gives (-200, -100) and i = 3 gives (200, -250).
                Fill(oneOfFour._answerButtons[i]);
                // Two rows of two, where swapping monsters move them about.
                button.transform.localPosition = oneOfFour._answerButtonPositions[i] = new Vector3(i % 2 == 0 ? -200f : 200f, i < 2 ? -100f : -250f, 0f);
            }
            // The question: a click plays its sound again.
            UIButton question = Named(Button(oneOfFour.transform, oneOfFour, "OnAudioButtonPressed"), "Question");
            oneOfFour._questionButton = question.gameObject.AddComponent<GuiMediaButton>();
            Fill(oneOfFour._questionButton);
            QuizPage(oneOfFour);
            Gui.Quiz.Matching.GuiMatchingQuiz matching = Panel<Gui.Quiz.Matching.GuiMatchingQuiz>("MatchingQuiz");
            matching._id = "MatchingQuiz";
            // Each of the three pairs joins a Left and a Right button with the same index.
            matching._buttonPairs = new Gui.Quiz.Matching.GuiMatchingQuiz.GuiMatchingButtonPair[3];
            for (int i = 0; i < 3; i++)
            {
                matching._buttonPairs[i] = new Gui.Quiz.Matching.GuiMatchingQuiz.GuiMatchingButtonPair { _question = MatchingButton(matching, "Left" + i), _answer = MatchingButton(matching, "Right" + i) };
            }
            QuizPage(matching);
            // The page order is one-of-four, then matching.
            states.Quiz._quizGuiPages = new Gui.Quiz.GuiAbstractQuiz[] { oneOfFour, matching };
            State(states.Quiz, "Quiz", hud);

            GuiQuestionsAdded questionsAdded = Panel<GuiQuestionsAdded>("QuestionsAdded");
            Fill(questionsAdded);
            // Only one NewCard entry is created for the new-cards list.
            states.QuestionsAdded._questionAnswerButtons = new GuiQuestionAnswerEntry[] { Child<GuiQuestionAnswerEntry>(questionsAdded.transform, "NewCard") };
            Buttons(questionsAdded.transform, _game, "OnBackPressedPopState");
            State(states.QuestionsAdded, "QuestionsAdded", questionsAdded);

            GuiFirstEncounter firstEncounter = Panel<GuiFirstEncounter>("FirstEncounter");
            Fill(firstEncounter);
            Buttons(firstEncounter.transform, firstEncounter, "OnOkButtonPressed");
            // The OK button is handled by the panel itself, and the state also keeps a reference
            // to that panel.
            states.FirstEncounter._firstEncounter = firstEncounter;
            State(states.FirstEncounter, "FirstEncounter", firstEncounter);
        }

        /// <summary>
        /// Matching buttons use the same OnAnswerButtonPressed name as the one-of-four buttons, but
        /// on the matching page.
        /// </summary>
        private static Gui.Quiz.Matching.GuiMatchingButton MatchingButton(Gui.Quiz.Matching.GuiMatchingQuiz quiz, string name)
        {
            UIButton button = Named(Button(quiz.transform, quiz, "OnAnswerButtonPressed"), name);
            Gui.Quiz.Matching.GuiMatchingButton matching = button.gameObject.AddComponent<Gui.Quiz.Matching.GuiMatchingButton>();
            Fill(matching);
            return matching;
        }

        private void QuizPage(Gui.Quiz.GuiAbstractQuiz quiz)
        {
            quiz.gameObject.AddComponent<TweenScale>();
            // Hidden until the time runs out where the difficulty has a limit.
            quiz._timeUpPanel = Child<UIPanel>(quiz.transform, quiz.name + "TimeUp");
            quiz._timeUpPanel.gameObject.SetActive(false);
            Child<UILabel>(quiz._timeUpPanel.transform, "Label").GetComponent<UILocalize>().key = "TimeUp";
            quiz._playerTimeBar = Child<Gui.Bar.GuiSimpleTimebar>(quiz.transform, "TimeBar");
            quiz._playerTimeBar._rangedTimebars = new Gui.Bar.GuiSimpleTimebar.GuiRangedTimebar[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject bar = Child(quiz._playerTimeBar.transform, "Range" + i);
                bar.AddComponent<UISprite>();
                bar.AddComponent<UIProgressBar>();
                // Two ranged bars are made, with _percentRange 50 for i = 0 and 100 for i = 1.
                quiz._playerTimeBar._rangedTimebars[i] = new Gui.Bar.GuiSimpleTimebar.GuiRangedTimebar { _timeBar = bar, _percentRange = (i + 1) * 50 };
            }
            // Fill runs last, after the time-up panel and the time bar are assigned.
            Fill(quiz);
        }
    }
}
