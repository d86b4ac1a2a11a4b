/*
 * Turns edits and selections in a tool strip combo box into OnControlChanged notifications that
 * carry the old and new value. Each handler compares the control with its cached value, notifies
 * only when they differ, then refreshes both caches. So when one action raises both base events,
 * the second handler finds nothing new.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CrmDataProvider.UserControls
{
    public class ToolStripComboBoxChangeAware : ToolStripComboBox, IChangeAwareControl
    {
        private ControlChanged controlChangedEvent;
        private object selectIndexChangedObject;
        private string textChangedObject;

        public ToolStripComboBoxChangeAware()
        {
            InitializeComponent();
        }


        public ToolStripComboBoxChangeAware(string inName) : base(inName)
        {
            InitializeComponent();
        }

        public event ControlChanged OnControlChanged
        {
            add
            {
                // Lock-free subscribe: build the combined chain and swap it in only if the field
                // still holds what was read; if another thread changed it meanwhile, retry.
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
                // Removing a handler that was never added leaves the chain as it was.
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
            this.SelectedIndexChanged += new System.EventHandler(cboSelectIndexChanged);
            this.TextChanged += new System.EventHandler(this.cboTextChanged);
        }

        private void cboTextChanged(object sender, EventArgs e)
        {
            // Caches start null, so the first change reports null as the old value; later, Text
            // going from "A" to "AB" reports "A" and "AB".
            if (textChangedObject != Text)
            {
                if (controlChangedEvent != null)
                    controlChangedEvent(this, textChangedObject, Text);

                textChangedObject = Text;
                selectIndexChangedObject = this.SelectedItem;
            }
        }

        private void cboSelectIndexChanged(object sender, EventArgs e)
        {
            if (selectIndexChangedObject != this.SelectedItem)
            {
                if (controlChangedEvent != null)
                    controlChangedEvent(this, selectIndexChangedObject, this.SelectedItem);

                selectIndexChangedObject = this.SelectedItem;
                textChangedObject = Text;
            }
        }
    }
}
