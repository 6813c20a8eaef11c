// Stand-in for Acr.UserDialogs (the phone's dialogs, not served here). Each dialog is written to
// standard output; a dialog that asks for a choice takes the user's answer, the text of the button
// tapped, from DialogAnswers. With no answer queued the user cancels.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        None,
        Clear,
        Black,
        Gradient
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string OkText { get; set; } = "Ok";

        public string CancelText { get; set; } = "Cancel";
    }

    public interface IUserDialogs
    {
        void Alert(string message, string title = null, string okText = null);

        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);

        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);

        void ShowLoading(string title = null, MaskType? maskType = null);

        void HideLoading();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new ConsoleDialogs();
    }

    /// <summary>The answers the user gives to the next dialogs, in order.</summary>
    public static class DialogAnswers
    {
        private static readonly ConcurrentQueue<string> Answers = new ConcurrentQueue<string>();

        public static void Enqueue(string buttonText) => Answers.Enqueue(buttonText);

        public static void Clear()
        {
            while (Answers.TryDequeue(out _))
            {
            }
        }

        /// <summary>The next answer, or null when none is queued.</summary>
        public static string Next() => Answers.TryDequeue(out var answer) ? answer : null;
    }

    internal class ConsoleDialogs : IUserDialogs
    {
        public void Alert(string message, string title = null, string okText = null)
        {
            Console.WriteLine($"[alert] {title} {message} [{okText ?? "OK"}]".Replace("  ", " "));
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var choices = new[] { destructive }.Concat(buttons).Where(x => x != null).ToList();
            Console.WriteLine($"[action sheet] {title} [{string.Join("] [", choices.Append(cancel))}]".Replace("  ", " "));
            var answer = DialogAnswers.Next();
            // An answer that matches no listed button also counts as cancel. In Acr.UserDialogs,
            // the action sheet waits and returns the button the user taps.
            answer = choices.Contains(answer) ? answer : cancel;
            Console.WriteLine($"[tap] {answer}");
            return Task.FromResult(answer);
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            Console.WriteLine($"[confirm] {config.Title} {config.Message} [{config.OkText}] [{config.CancelText}]".Replace("  ", " "));
            // Any answer other than OkText, including none, counts as cancel. The real
            // ConfirmAsync waits for the user's tap.
            var confirmed = DialogAnswers.Next() == config.OkText;
            Console.WriteLine($"[tap] {(confirmed ? config.OkText : config.CancelText)}");
            return Task.FromResult(confirmed);
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            Console.WriteLine($"[loading] {title}".TrimEnd());
        }

        public void HideLoading()
        {
            Console.WriteLine("[loading hidden]");
        }
    }
}
