using System.Collections.Generic;
using System.Text;
using Events;
using Model.Quiz;
using Model.Quiz.QuizSelection;

namespace Gui.Quiz.Review
{
    /// <summary>
    /// Panel of the PackageReview state: lists the cards of the loaded package the player has
    /// learned (the cards in the pool; all cards when the pool is empty), one line each. The
    /// finish button calls _onFinishButtonPressed when it is set (resume screen: start play),
    /// otherwise it goes back.
    /// </summary>
    public class GuiReviewPanel : AbstractGuiPanel
    {
        public UILabel _cardList;
        public UIScrollView _scrollView;

        public VoidVoidDelegate _onFinishButtonPressed;

        public override void ResetView()
        {
            List<QuizCard> cards = new List<QuizCard>();
            List<QuizcardStats> learned = MasterManager.Quiz.GetQuizcardStatsList();
            List<QuizCard> all = MasterManager.Quiz.CurrentPackage.Cards;
            foreach (QuizcardStats stats in learned)
            {
                int index = (int)stats.cardIndex;
                if (index >= 0 && index < all.Count)
                    cards.Add(all[index]);
            }
            if (cards.Count == 0)
                cards.AddRange(all);

            StringBuilder sb = new StringBuilder();
            foreach (QuizCard card in cards)
            {
                sb.AppendLine(SideText(card.Front).Replace('\n', ' ') + " = " + SideText(card.Back).Replace('\n', ' '));
            }
            _cardList.text = sb.ToString();
            _scrollView.ResetPosition();
        }

        public void OnFinishButtonPressed()
        {
            if (_onFinishButtonPressed != null)
                _onFinishButtonPressed();
            else
                Core.Game.Instance.OnBackPressedPopState();
        }

        private static string SideText(QuizMediaCompound side)
        {
            return side.HasText ? side.Text : string.Empty;
        }
    }
}
