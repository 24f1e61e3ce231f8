// Stand-in for Acr.UserDialogs (not served here): the dialog configuration types the app fills in.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public enum InputType
    {
        Default,
        DecimalNumber
    }

    public enum MaskType
    {
        Black
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
    }

    public class ActionSheetOption
    {
        /// <summary>
        /// The icon argument is dropped in this stub, unlike Acr.UserDialogs, whose
        /// ActionSheetOption keeps it as ItemIcon.
        /// </summary>
        public ActionSheetOption(string text, Action action = null, string icon = null)
        {
            Text = text;
            Action = action;
        }

        public string Text { get; set; }
        public Action Action { get; set; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public IList<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();
        public bool UseBottomSheet { get; set; }
        public ActionSheetOption Cancel { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public class PromptConfig
    {
        public InputType InputType { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public int? MaxLength { get; set; }
        public Action<PromptResult> OnAction { get; set; }
    }
}
