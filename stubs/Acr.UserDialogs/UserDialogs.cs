// Stand-in for Acr.UserDialogs (not served here): every dialog is written to the console and recorded in Shown;
// confirms, action sheets and prompts take their answer from the Answers queue, which tests or the host fill.
// With an empty queue an alert just completes and every other dialog answers as cancelled.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public class UserDialogs : IUserDialogs
    {
        private static readonly object Sync = new object();
        private static readonly List<DialogRecord> shown = new List<DialogRecord>();
        private static string loadingTitle;
        private static bool isLoading;

        public static IUserDialogs Instance { get; } = new UserDialogs();

        /// <summary>
        /// Answers for the next dialogs, taken in order, one for each confirm, action sheet or prompt (alerts and the
        /// loading overlay take none). A confirm takes its OK text or "true" for yes, its cancel text or "false" for
        /// no; an action sheet takes a button's text (its cancel text cancels); a prompt takes the text typed.
        /// </summary>
        public static ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();

        /// <summary>Every dialog shown so far, oldest first (a copy).</summary>
        public static IReadOnlyList<DialogRecord> Shown
        {
            get
            {
                lock (Sync)
                {
                    return shown.ToList();
                }
            }
        }

        /// <summary>The last alert shown, or null.</summary>
        public static DialogRecord LastAlert
        {
            get
            {
                lock (Sync)
                {
                    return shown.LastOrDefault(d => d.Kind == DialogKind.Alert);
                }
            }
        }

        /// <summary>True while a loading overlay is shown (between ShowLoading and HideLoading).</summary>
        public static bool IsLoading
        {
            get
            {
                lock (Sync)
                {
                    return isLoading;
                }
            }
        }

        /// <summary>The title of the loading overlay shown now, or null.</summary>
        public static string LoadingTitle
        {
            get
            {
                lock (Sync)
                {
                    return isLoading ? loadingTitle : null;
                }
            }
        }

        /// <summary>Empties the answer queue and the record of shown dialogs and hides the loading overlay.</summary>
        public static void Reset()
        {
            while (Answers.TryDequeue(out _))
            {
            }

            lock (Sync)
            {
                shown.Clear();
                isLoading = false;
                loadingTitle = null;
            }
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            return Alert(new AlertConfig { Message = message, Title = title, OkText = okText ?? "Ok" });
        }

        public IDisposable Alert(AlertConfig config)
        {
            Record(DialogKind.Alert, config.Title, config.Message, new[] { config.OkText }, config.OkText);
            // Disposing the returned object does nothing in this stub, whereas in Acr.UserDialogs
            // it closes the open dialog.
            return new Dismissal();
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            return AlertAsync(new AlertConfig { Message = message, Title = title, OkText = okText ?? "Ok" }, cancelToken);
        }

        public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null)
        {
            cancelToken?.ThrowIfCancellationRequested();
            Alert(config);
            return Task.CompletedTask;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            return ConfirmAsync(new ConfirmConfig { Message = message, Title = title, OkText = okText ?? "Ok", CancelText = cancelText ?? "Cancel" }, cancelToken);
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            cancelToken?.ThrowIfCancellationRequested();
            var buttons = new[] { config.OkText, config.CancelText };
            bool ok = false;
            if (Answers.TryDequeue(out var answer))
            {
                if (Same(answer, config.OkText) || Same(answer, "true"))
                {
                    ok = true;
                }
                else if (!Same(answer, config.CancelText) && !Same(answer, "false"))
                {
                    throw NotAChoice("confirm", config.Title, answer, buttons);
                }
            }

            Record(DialogKind.Confirm, config.Title, config.Message, buttons, ok ? config.OkText : config.CancelText);
            return Task.FromResult(ok);
        }

        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            var options = config.Options ?? new List<ActionSheetOption>();
            var buttons = options.Select(o => o.Text).ToList();
            if (config.Cancel != null)
            {
                buttons.Add(config.Cancel.Text);
            }

            ActionSheetOption chosen = config.Cancel;
            if (Answers.TryDequeue(out var answer))
            {
                chosen = options.FirstOrDefault(o => o.Text == answer);
                if (chosen == null)
                {
                    if (config.Cancel != null && config.Cancel.Text == answer)
                    {
                        chosen = config.Cancel;
                    }
                    else
                    {
                        throw NotAChoice("action sheet", config.Title, answer, buttons);
                    }
                }
            }

            Record(DialogKind.ActionSheet, config.Title, null, buttons, chosen?.Text);
            // The chosen option's Action runs before ActionSheet returns, where Acr.UserDialogs
            // calls it later, when the user taps.
            chosen?.Action?.Invoke();
            return new Dismissal();
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            cancelToken?.ThrowIfCancellationRequested();
            var choices = new List<string>();
            if (destructive != null)
            {
                choices.Add(destructive);
            }

            choices.AddRange(buttons ?? new string[0]);
            if (cancel != null)
            {
                choices.Add(cancel);
            }

            string chosen = cancel;
            if (Answers.TryDequeue(out var answer))
            {
                if (!choices.Contains(answer))
                {
                    throw NotAChoice("action sheet", title, answer, choices);
                }

                chosen = answer;
            }

            Record(DialogKind.ActionSheet, title, null, choices, chosen);
            return Task.FromResult(chosen);
        }

        public IDisposable Prompt(PromptConfig config)
        {
            string value = "";
            if (Answers.TryDequeue(out var answer))
            {
                value = answer ?? "";
                if (config.MaxLength.HasValue && value.Length > config.MaxLength.Value)
                {
                    value = value.Substring(0, config.MaxLength.Value);
                }
            }

            Record(DialogKind.Prompt, config.Title, config.Message, new string[0], value);
            // OnAction is called before Prompt returns, with "" when no answer is queued.
            // Acr.UserDialogs calls it only when the user closes the prompt, and its result also
            // reports whether OK was pressed.
            config.OnAction?.Invoke(new PromptResult(value));
            return new Dismissal();
        }

        /// <summary>
        /// maskType is ignored in this stub, while Acr.UserDialogs uses it to choose how the screen
        /// behind the loading overlay is masked.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            lock (Sync)
            {
                isLoading = true;
                loadingTitle = title;
            }

            Record(DialogKind.Loading, title, null, new string[0], null);
        }

        public void HideLoading()
        {
            lock (Sync)
            {
                isLoading = false;
                loadingTitle = null;
            }

            Console.WriteLine("[UserDialogs] Loading hidden");
        }

        private static bool Same(string a, string b)
        {
            return b != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static Exception NotAChoice(string kind, string title, string answer, IEnumerable<string> choices)
        {
            return new InvalidOperationException($"Queued answer \"{answer}\" is not a choice of the {kind} \"{title}\" ({string.Join(", ", choices)}).");
        }

        private static void Record(DialogKind kind, string title, string message, IReadOnlyList<string> buttons, string answer)
        {
            var record = new DialogRecord(kind, title, message, buttons, answer);
            lock (Sync)
            {
                shown.Add(record);
            }

            Console.WriteLine("[UserDialogs] " + record);
        }

        public enum DialogKind
        {
            Alert,
            Confirm,
            ActionSheet,
            Prompt,
            Loading
        }

        /// <summary>One dialog as the user saw it, with the answer it got (null for a loading overlay).</summary>
        public class DialogRecord
        {
            public DialogRecord(DialogKind kind, string title, string message, IReadOnlyList<string> buttons, string answer)
            {
                Kind = kind;
                Title = title;
                Message = message;
                Buttons = buttons;
                Answer = answer;
            }

            public DialogKind Kind { get; }
            public string Title { get; }
            public string Message { get; }
            public IReadOnlyList<string> Buttons { get; }
            public string Answer { get; }

            public override string ToString()
            {
                return $"{Kind}: \"{Title}\" \"{Message}\" [{string.Join(" | ", Buttons)}] -> {Answer}";
            }
        }

        private class Dismissal : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
