using System.Collections.Generic;
using System.Text;
using Events;
using Model.Quiz;
using Model.Quiz.QuizSelection;

namespace Gui.Quiz.Review
{
    /// <summary>
    /// Panel of the PackageReview state: goes through the cards of the loaded package the player
    /// has learned (the cards in the pool; all cards when the pool is empty). One card is shown
    /// with its front and back, and the list holds every card, one line each. The finish button
    /// calls _onFinishButtonPressed when it is set (resume screen: start play), otherwise it goes
    /// back.
    /// </summary>
    public class GuiReviewPanel : AbstractGuiPanel
    {
        public UILabel _front;
        public UILabel _back;
        public UILabel _counter;
        public UILabel _cardList;
        public UIScrollView _scrollView;

        public VoidVoidDelegate _onFinishButtonPressed;

        private List<QuizCard> _cards = new List<QuizCard>();
        private int _current;

        public override void ResetView()
        {
            _cards.Clear();
            List<QuizcardStats> learned = MasterManager.Quiz.GetQuizcardStatsList();
            List<QuizCard> all = MasterManager.Quiz.CurrentPackage.Cards;
            foreach (QuizcardStats stats in learned)
            {
                int index = (int)stats.cardIndex;
                if (index >= 0 && index < all.Count)
                    _cards.Add(all[index]);
            }
            if (_cards.Count == 0)
                _cards.AddRange(all);

            StringBuilder sb = new StringBuilder();
            foreach (QuizCard card in _cards)
            {
                sb.AppendLine(SideText(card.Front).Replace('\n', ' ') + " = " + SideText(card.Back).Replace('\n', ' '));
            }
            if (_cardList != null)
                _cardList.text = sb.ToString();
            if (_scrollView != null)
                _scrollView.ResetPosition();

            _current = 0;
            ShowCard();
        }

        public void OnNextCard()
        {
            if (_cards.Count > 0)
            {
                _current = (_current + 1) % _cards.Count;
                ShowCard();
            }
        }

        public void OnPreviousCard()
        {
            if (_cards.Count > 0)
            {
                _current = (_current + _cards.Count - 1) % _cards.Count;
                ShowCard();
            }
        }

        public void OnFinishButtonPressed()
        {
            if (_onFinishButtonPressed != null)
                _onFinishButtonPressed();
            else
                Core.Game.Instance.OnBackPressedPopState();
        }

        private void ShowCard()
        {
            bool any = _current < _cards.Count;
            if (_front != null)
                _front.text = any ? SideText(_cards[_current].Front) : string.Empty;
            if (_back != null)
                _back.text = any ? SideText(_cards[_current].Back) : string.Empty;
            if (_counter != null)
                _counter.text = any ? (_current + 1) + "/" + _cards.Count : "0/0";
        }

        /// <summary>
        /// The side's text, with a note for an image or sound it carries.
        /// </summary>
        private static string SideText(QuizMediaCompound side)
        {
            string text = side.HasText ? side.Text : string.Empty;
            if (side.HasImage)
                text += " [image]";
            if (side.HasAudio)
                text += " [audio]";
            return text.Trim();
        }
    }
}
