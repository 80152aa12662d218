/*
 * Builds and reads a weekly schedule grid inside an HtmlTable. Fill must run first, since it
 * stores the table that every other method walks. Row 0 holds a check-all button and 24 hour
 * buttons; rows 1 to 7 each start with a day button followed by 24 check boxes, each paired with a
 * ToggleButtonExtender that shows an image. Days start at the user culture's first day of week.
 * SetValues and GetValues map the grid to a 168-character string of 'Y' and 'N', one per day-hour,
 * at index (row - 1) * 24 + cell - 1.
 */
namespace TIPortal {
	using System;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Globalization;
    using AjaxControlToolkit;

    public class Shedule {
        #region private variables
        private HtmlTable _tblShed;
		private string strCheckImage = "~/Images/green22.jpg";

		private string strUncheckImage = "~/Images/white20.jpg";
		#endregion

		#region public methods
        
		/// <summary>
		/// Set state for table with boxes of shedule.
		/// </summary>
		/// <param name="bState">State: true - enable,
		/// false - disable.</param>
		public void SetState(bool bState) {
			// Starts at row 0 and cell 0 so the hour and day buttons change along with the boxes.
			// Only the first control of each cell is checked, and only runtime types named exactly
			// CheckBox or Button are touched.
			for(int iRowNum = 0; iRowNum < _tblShed.Rows.Count; iRowNum++) {
				for(int iCellNum = 0; iCellNum < _tblShed.Rows[iRowNum].Cells.Count;
					iCellNum++) {
					Type ctlT = _tblShed.Rows[iRowNum].Cells[iCellNum].Controls[0].GetType();
					if(ctlT.Name == "CheckBox") {
						CheckBox cb = (CheckBox)_tblShed.Rows[iRowNum].Cells[iCellNum].Controls[0];
						cb.Enabled = bState;
					}
					else if(ctlT.Name == "Button") {
						Button btn = (Button)_tblShed.Rows[iRowNum].Cells[iCellNum].Controls[0];
						btn.Enabled = bState;
					}
				}
			}
		}

		/// <summary>
		/// Sets values from array to table in method.
		/// </summary>
		/// <param name="chArr">array</param>
		public void SetValues(char[] chArr) {
			// Row 0 and cell 0 hold buttons and are skipped. Any character other than 'N' checks
			// the box. Example: row 2, cell 5 reads index (2 - 1) * 24 + 5 - 1 = 28; a full grid
			// reads indices 0 to 167.
			for(int iRowNum = 1; iRowNum < _tblShed.Rows.Count; iRowNum++) {
				for(int iCellNum = 1; iCellNum < _tblShed.Rows[iRowNum].Cells.Count;
					iCellNum++) {
					Type ctlT = _tblShed.Rows[iRowNum].Cells[iCellNum].Controls[0].GetType();
					if(ctlT.Name == "CheckBox") {
						CheckBox cb = (CheckBox)_tblShed.Rows[iRowNum].Cells[iCellNum].Controls[0];
						if(chArr[(iRowNum - 1) * 24 + iCellNum - 1] == 'N')
							cb.Checked = false;
						else
							cb.Checked = true;
					}
				}
			}
		}

		/// <summary>
		/// Gets shedule bits values in modifyed method table.
		/// </summary>
		/// <returns>sting with array of bitfields shedule.</returns>
		public string GetValues() {
			Type ctlT;
			// 168 is 7 days times 24 hours; positions whose cell holds no CheckBox keep '\0'.
			char[] chArr = new char[168];
			for(int iRowNum = 1; iRowNum < _tblShed.Rows.Count; iRowNum++) {
				for(int iCellNum = 1; iCellNum < _tblShed.Rows[iRowNum].Cells.Count;
					iCellNum++) {
					ctlT = _tblShed.Rows[iRowNum].Cells[iCellNum].Controls[0].GetType();
					if(ctlT.Name == "CheckBox") {
						CheckBox cb = (CheckBox)_tblShed.Rows[iRowNum].Cells[iCellNum].Controls[0];
						char chBit;
						if(cb.Checked == false)
							chBit = 'N';
						else
							chBit = 'Y';
						chArr[(iRowNum - 1) * 24 + iCellNum - 1] = chBit;
					}
				}
			}
			return new string(chArr);
		}

		public void btnCheckAll_Click(object sender, EventArgs e) {
			CheckBox cb;
			bool boolCheckOut = false;
			// The first day-hour box, row 1 cell 1, sets the state copied to every box, so this
			// makes all boxes match it rather than toggling each one. If that cell does not hold a
			// CheckBox, nothing changes.
			Type ctlT = _tblShed.Rows[1].Cells[1].Controls[0].GetType();
			if(ctlT.Name == "CheckBox") {
				cb = (CheckBox)_tblShed.Rows[1].Cells[1].Controls[0];
				boolCheckOut = cb.Checked;
				for(int iRowNum = 1; iRowNum < _tblShed.Rows.Count; iRowNum++) {
					for(int iCellNum = 1; iCellNum < _tblShed.Rows[iRowNum].Cells.Count;
						iCellNum++) {
						ctlT = _tblShed.Rows[iRowNum].Cells[iCellNum].Controls[0].GetType();
						if(ctlT.Name == "CheckBox") {
							cb = (CheckBox)_tblShed.Rows[iRowNum].Cells[iCellNum].Controls[0];
							cb.Checked = boolCheckOut;
						}
					}
				}
			}
		}

		/// <summary>
		/// Fill HTML table with day of week.
		/// </summary>
		/// <param name="tblShed">Table for fill.</param>
		/// <param name="ciUser">Culture of current user for day of week names showing.</param>
		public void Fill(HtmlTable tblShed, CultureInfo ciUser, string strCssClass) {
			// Stored so SetState, SetValues, GetValues and btnCheckAll_Click can walk the table
			// later.
			_tblShed = tblShed;
			//Check all
			HtmlTableRow trHead = new HtmlTableRow();
			Button btn = new Button();
			btn.ID = "btnCheckAll";
			btn.Width = 30;
			btn.CssClass = strCssClass;
			btn.Attributes["OnClick"] = "TiShed.btnShedCheckAll_Click(); return false;";
			HtmlTableCell td = new HtmlTableCell();
			td.Controls.Add(btn);
			trHead.Cells.Add(td);
			//Hours+checkboxes
			int iNumHour;
			CheckBox cbDayHour;
			ToggleButtonExtender tbtnEx;
			for(iNumHour = 0; iNumHour < 24; iNumHour++) {
				btn = new Button();
				btn.ID = "btnHour" + iNumHour.ToString();
				btn.Text = iNumHour.ToString();
				btn.CssClass = strCssClass;
				btn.Width = 20;
				// Passes hour + 1, which is that hour's cell index in every day row.
				btn.Attributes["OnClick"] = "TiShed.btnShedCheckCol_Click(" + (iNumHour + 1).ToString() +
					"); return false;";
				td = new HtmlTableCell();
				td.Controls.Add(btn);
				trHead.Cells.Add(td);
			}
			tblShed.Rows.Add(trHead);
			string strDayInv;
			//Y-axis - Days of week
			DayOfWeek doWFirst = ciUser.DateTimeFormat.FirstDayOfWeek;
			// DayOfWeek runs from Sunday = 0 to Saturday = 6, so the int indexes the day-name
			// arrays directly.
			int iDoWNext = (int)doWFirst;

			for(int iDayOfWeek = 0; iDayOfWeek < 7; iDayOfWeek++) {
				btn = new Button();
				// IDs use invariant day abbreviations so they stay the same in every culture; only
				// the button text is localized.
				strDayInv = DateTimeFormatInfo.InvariantInfo.AbbreviatedDayNames[iDoWNext];
				btn.ID = "btn" + strDayInv;
				btn.Text = ciUser.DateTimeFormat.AbbreviatedDayNames[iDoWNext];
				btn.CssClass = strCssClass;
				btn.Width = 30;
				// Passes iDayOfWeek + 1, the table row index of this day.
				btn.Attributes["OnClick"] = "TiShed.btnShedCheckRow_Click(" + (iDayOfWeek + 1).ToString() +
					"); return false;";
				td = new HtmlTableCell();
				td.Controls.Add(btn);
				HtmlTableRow tr = new HtmlTableRow();
				tr.Cells.Add(td);
				//Hours
				for(int iHour = 0; iHour < 24; iHour++) {
					cbDayHour = new CheckBox();
					cbDayHour.ID = "cb" + strDayInv + iHour.ToString();
					//Tumbler
					tbtnEx = new ToggleButtonExtender();
					// Uses the row position rather than the day name; the day part is a single
					// digit, so the joined digits stay unique.
					tbtnEx.ID = "tbtnEx" + iDayOfWeek.ToString() + iHour.ToString();
					tbtnEx.TargetControlID = cbDayHour.ID;					
					tbtnEx.ImageHeight = 20;
					tbtnEx.ImageWidth = 22;
					tbtnEx.CheckedImageUrl = strCheckImage;
					tbtnEx.UncheckedImageUrl = strUncheckImage;
					td = new HtmlTableCell();
					td.Controls.Add(cbDayHour);
					td.Controls.Add(tbtnEx);
					tr.Cells.Add(td);
				}
				tblShed.Rows.Add(tr);
				// Wraps from Saturday to Sunday: with Monday first, rows run Monday (1) through
				// Saturday (6), then Sunday (0).
				if(iDoWNext == (int)DayOfWeek.Saturday)
					iDoWNext = 0;
				else
					++iDoWNext;
			}
		}
		#endregion
	}
}
