/*
 * Turns text changes on a tool strip split button into OnControlChanged notifications that carry
 * the previously recorded text and the new one. The constructors hook the base TextChanged event.
 * The event accessors update the subscriber chain with a lock-free compare-and-swap retry loop.
 * The handler notifies before it records the new text as the cached value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CrmDataProvider.UserControls
{
    public class ToolStripSplitButtonChangeAware : ToolStripSplitButton, IChangeAwareControl
    {
        private ControlChanged controlChangedEvent;
        /// <summary>
        /// Last text reported to subscribers; it is null until the first change, so that change
        /// reports null as the old value.
        /// </summary>
        private object ctrlButtonTextChuckValue;

        public ToolStripSplitButtonChangeAware()
        {
            InitializeComponent();
        }


        public ToolStripSplitButtonChangeAware(string inName) : base(inName)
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
            if (ctrlButtonTextChuckValue != (object)this.Text)
            {
                if (controlChangedEvent != null)
                    controlChangedEvent(this, ctrlButtonTextChuckValue, this.Text);

                // Recorded after notifying so subscribers still receive the previous text as the
                // old value.
                ctrlButtonTextChuckValue = this.Text;
            }
        }
    }
}
