/*
 * Turns text changes in a tool strip text box into OnControlChanged notifications that carry the
 * previously recorded text and the new one. Subscribing and unsubscribing run compare-and-swap
 * loops that retry until the delegate chain is replaced without another thread changing it in
 * between. The single TextChanged handler updates its cache after each notification.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CrmDataProvider.UserControls
{
    public class ToolStripTextBoxChangeAware : ToolStripTextBox, IChangeAwareControl
    {
        private ControlChanged controlChangedEvent;
        private object ctrlTextBoxTextChuckValue;

        public ToolStripTextBoxChangeAware()
        {
            InitializeComponent();
        }


        public ToolStripTextBoxChangeAware(string inName) : base(inName)
        {
            InitializeComponent();
        }

        public event ControlChanged OnControlChanged
        {
            add
            {
                ControlChanged Obj, prevObj;
                do
                {
                    Obj = controlChangedEvent;
                    prevObj = Obj;
                    var comp = (ControlChanged)Delegate.Combine(Obj, value);
                    Obj = System.Threading.Interlocked.CompareExchange(ref controlChangedEvent, comp, Obj);
                } while (Obj != prevObj);
            }
            remove
            {
                ControlChanged Obj, prevObj;
                do
                {
                    Obj = controlChangedEvent;
                    prevObj = Obj;
                    // Removing a handler that was never subscribed yields the same chain, so the
                    // swap succeeds and nothing changes.
                    var rm = (ControlChanged)Delegate.Remove(Obj, value);
                    Obj = System.Threading.Interlocked.CompareExchange(ref controlChangedEvent, rm, Obj);
                } while (Obj != prevObj);
            }
        }

        private void InitializeComponent()
        {
            this.TextChanged += new System.EventHandler(this.cboTextChanged);
        }

        private void cboTextChanged(object sender, EventArgs e)
        {
            if (ctrlTextBoxTextChuckValue != (object)this.Text)
            {
                if (controlChangedEvent != null)
                    controlChangedEvent(this, ctrlTextBoxTextChuckValue, this.Text);

                // Updated only when a change was detected, so the next notification's old value is
                // this text.
                ctrlTextBoxTextChuckValue = this.Text;
            }
        }
    }
}
