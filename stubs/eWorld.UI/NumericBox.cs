// Stand-in for the eWorld.UI NumericBox, written from the callers in this site: a text box for a
// number. The page reads and sets Text and parses it itself; the box only keeps the input type.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace eWorld.UI
{
    public class NumericBox : TextBox
    {
        // Number of decimal places the box is meant for; -1 means any.
        public int DecimalPlaces
        {
            get
            {
                object o = ViewState["DecimalPlaces"];
                return o == null ? -1 : (int)o;
            }
            set { ViewState["DecimalPlaces"] = value; }
        }

        // True when the box is meant for numbers of zero or more.
        public bool PositiveNumber
        {
            get
            {
                object o = ViewState["PositiveNumber"];
                return o == null ? false : (bool)o;
            }
            set { ViewState["PositiveNumber"] = value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            // A hint for browsers that show a numeric keyboard; the value stays free text.
            writer.AddAttribute("inputmode", "decimal");
        }
    }
}
