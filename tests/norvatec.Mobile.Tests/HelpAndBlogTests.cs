/*
 * UI tests for the blog feed, the help page and live chat, opened from the profile tab through the
 * Open and SignIn helpers. The chat test also posts a reply through ConversationService and sends
 * pushes, to check how the open conversation page receives them and holds back its own pushes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace norvatec.Mobile.Tests
{
    public class HelpAndBlogTests : ProfileTest
    {
        public HelpAndBlogTests(PhoneFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void BlogListsPostsNewestFirstAndOpensOne()
        {
            Open("BlogBtn", "NewsFeedPage");
            var screen = WaitFor("Why Hunza is best in autumn");

            // Rows are numbered newest first, each with its date, title, a days-ago count and a
            // final number.
            Assert.Matches(@"1\. 01-Dec-2026 \|.* Ten things to pack for the northern areas \| \d+ days ago \| 45\n2\. 01-Nov-2026 \|.* Why Hunza is best in autumn \| \d+ days ago \| 120\n", screen);
            // The second row is the Hunza post, which must load its web page.
            Phone.Item(2);
            Assert.Contains("== page: NewsFeedDetailsPage\n", WaitFor("web: http://localhost:14370/blog/3 (loaded) Why Hunza is best in autumn"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BlogSearchFiltersByTitleAndRefreshShowsAll(bool byEnter)
        {
            Open("BlogBtn", "NewsFeedPage");
            WaitFor("Why Hunza is best in autumn");
            // The text is typed in upper case with a trailing space, so the Hunza post stays only
            // if the filter ignores both case and the space.
            Phone.Type("Search blogs...", "HUNZA ");
            if (byEnter)
                Phone.Enter("Search blogs...");
            else
                Phone.Tap("SearchBtn");

            // Waits until the other post is gone; pull-to-refresh must then bring both posts back.
            Assert.DoesNotContain("Ten things to pack for the northern areas", WaitUntil(screen => !screen.Contains("Ten things to pack for the northern areas")));
            Assert.Contains("Why Hunza is best in autumn", Phone.Screen());
            PullToRefresh("NewsFeedListView");
            Assert.Contains("Why Hunza is best in autumn", WaitFor("Ten things to pack for the northern areas"));
        }

        [Fact]
        public void HelpCallsEmailsAndAsksToSignInForLiveChat()
        {
            Open("HelpBtn", "HelpPage");
            Phone.Tap("Call us");
            Phone.Tap("Email us");

            // The call and email actions must be recorded as opened tel: and mailto: links.
            Assert.Contains("tel:+924200000000", Phone.OpenedUris);
            Assert.Contains("mailto:help@localhost", Phone.OpenedUris);
            // With no user signed in, Live chat asks for sign-in; cancelling closes the popup and
            // leaves the help page showing.
            Phone.Tap("Live chat");
            WaitFor("== popup: SigninView");
            Phone.Tap("CancelBtn");
            Assert.Contains("== page: HelpPage", WaitUntil(screen => !screen.Contains("== popup:")));
        }

        [Fact]
        public void FaqQuestionOpensAndClosesItsAnswer()
        {
            const string answer = "Make 20% payment to confirm booking";
            Open("HelpBtn", "HelpPage");
            Phone.Tap("FAQ");
            var screen = WaitFor("How much do I have to pay to confirm my booking?");

            // The answer stays hidden until its question is tapped, and a second tap hides it
            // again.
            Assert.DoesNotContain(answer, screen);
            Phone.Tap("How much do I have to pay to confirm my booking?");
            WaitFor(answer);
            Phone.Tap("How much do I have to pay to confirm my booking?");
            WaitUntil(s => !s.Contains(answer));
        }

        [Fact]
        public void PrivacyPolicyShowsTheWebsitePage()
        {
            Open("HelpBtn", "HelpPage");
            Phone.Tap("Privacy Policy");

            Assert.Contains("== page: PrivacyPolicyPage", WaitFor("web: http://localhost:14370/privacy-policy (loaded) Privacy Policy"));
        }

        [Fact]
        public async Task LiveChatSendsAndReceivesMessagesAndHoldsChatPushesWhileOpen()
        {
            Open("HelpBtn", "HelpPage");
            Phone.Tap("Live chat");
            SignIn("03001234567");
            // Waits for the conversation page to finish loading before typing.
            WaitUntil(screen => screen.Contains("== page: ConversationPage") && !screen.Contains("(loading…)"));
            Phone.Type("Type a message", "Is the bus air conditioned?");
            Phone.Tap("SendBtn");

            // The sent message must be the first row, dated today.
            WaitFor("1. " + DateTime.Now.ToString("dd-MMM-yyyy") + " | Is the bus air conditioned? | ");
            // The user's own messages align to the end, replies to the start.
            Assert.Equal(LayoutAlignment.End, BubbleAlignment("Is the bus air conditioned?"));
            var conversation = await new ConversationService().GetConversationByUser("03001234567");
            // A reply sent through the service rather than the app must still appear as the second
            // row.
            await new ConversationService().SendMessage(new ConversationMessage { ConversationId = conversation.Id, Message = "Yes, it is.", DateTime = DateTime.Now, IsFromUser = false });
            WaitFor("\n2. Yes, it is. | ");
            Assert.Equal(LayoutAlignment.Start, BubbleAlignment("Yes, it is."));

            // Push data naming this conversation: while the conversation is open its push must not
            // reach the shade, and after leaving it must.
            var data = new Dictionary<string, string> { ["conversation_id"] = conversation.Id.ToString(), ["conversation_title"] = conversation.Title };
            await Push("Chat while open", data);
            Phone.Back();
            WaitFor("== page: HelpPage");
            await Push("Chat while closed", data);
            Assert.DoesNotContain(Phone.Notifications, n => n.Title == "Chat while open");
            Assert.Contains(Phone.Notifications, n => n.Title == "Chat while closed");
            Phone.Back();
            Assert.Contains("== page: MainPage", WaitFor("Ali Khan"));
        }

        /// <summary>
        /// Reads the conversation list's templated cells, takes the last item whose text matches,
        /// and returns its horizontal alignment.
        /// </summary>
        LayoutAlignment BubbleAlignment(string message) => OnPage(page =>
            ((ITemplatedItemsView<Cell>)page.FindByName<ListView>("ConversationListView")).TemplatedItems
                .Select(cell => (ConversationItem)cell.BindingContext).Last(item => item.Message == message).LayoutOptions.Alignment);
    }
}
