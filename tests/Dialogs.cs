namespace Suite.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>The programs' modal dialogs, answered while they are shown, as their user answers them.</summary>
    internal static class Dialogs
    {
        /// <summary>Runs the modal call while each shown dialog is answered, in turn, by the step for its type.</summary>
        public static T WhileAnswering<T>(Func<T> modal, params KeyValuePair<Func<Form, bool>, Action<Form>>[] steps)
        {
            var pending = new Queue<KeyValuePair<Func<Form, bool>, Action<Form>>>(steps);
            var shownBefore = Application.OpenForms.Cast<Form>().ToList();
            DateTime deadline = DateTime.Now.AddSeconds(30);
            bool timedOut = false;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // A dialog nobody answers (an unexpected question) is cancelled, so the test fails instead of hanging.
                if (DateTime.Now > deadline)
                {
                    timedOut = true;
                    foreach (Form open in Application.OpenForms.Cast<Form>().Except(shownBefore).Where(f => f.Visible).ToList())
                        open.DialogResult = DialogResult.Cancel;
                    return;
                }
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (pending.Count > 0 && top != null && pending.Peek().Key(top))
                    pending.Dequeue().Value(top);
            };
            timer.Start();
            try { return modal(); }
            finally { timer.Stop(); Assert.False(timedOut); Assert.Empty(pending); }
        }

        public static KeyValuePair<Func<Form, bool>, Action<Form>> On<TForm>(Action<Form> step)
        {
            return new KeyValuePair<Func<Form, bool>, Action<Form>>(form => form is TForm, step);
        }
    }
}
