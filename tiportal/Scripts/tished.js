// The buttons of the weekly schedule grid (TIPortal.Shedule): the corner button toggles every
// hour box, a day button the boxes of its row, an hour button those of its column. Rows and
// columns are counted from 1 after the buttons' row and column. A toggle checks the boxes
// unless all of them are checked already, then clears them. One grid per page: it is the
// table that holds the button whose id ends in "btnCheckAll".
var TiShed = {
	grid: function() {
		var inputs = document.getElementsByTagName("input");
		for(var i = 0; i < inputs.length; i++) {
			var id = inputs[i].id;
			if(id.length >= 11 && id.substring(id.length - 11) == "btnCheckAll") {
				var el = inputs[i];
				while(el != null && el.tagName != "TABLE")
					el = el.parentNode;
				return el;
			}
		}
		return null;
	},

	// The check box of grid row iRow and column iCol, or null.
	box: function(tbl, iRow, iCol) {
		var inputs = tbl.rows[iRow].cells[iCol].getElementsByTagName("input");
		for(var i = 0; i < inputs.length; i++) {
			if(inputs[i].type == "checkbox")
				return inputs[i];
		}
		return null;
	},

	// Toggles the boxes of rows iRowFrom..iRowTo and columns iColFrom..iColTo.
	toggle: function(iRowFrom, iRowTo, iColFrom, iColTo) {
		var tbl = TiShed.grid();
		if(tbl == null)
			return;
		var boxes = [];
		var bAllChecked = true;
		for(var r = iRowFrom; r <= iRowTo && r < tbl.rows.length; r++) {
			for(var c = iColFrom; c <= iColTo && c < tbl.rows[r].cells.length; c++) {
				var cb = TiShed.box(tbl, r, c);
				if(cb != null && !cb.disabled) {
					boxes.push(cb);
					if(!cb.checked)
						bAllChecked = false;
				}
			}
		}
		for(var i = 0; i < boxes.length; i++)
			boxes[i].checked = !bAllChecked;
	},

	btnShedCheckAll_Click: function() {
		TiShed.toggle(1, 7, 1, 24);
	},

	btnShedCheckRow_Click: function(iRow) {
		TiShed.toggle(iRow, iRow, 1, 24);
	},

	btnShedCheckCol_Click: function(iCol) {
		TiShed.toggle(1, 7, iCol, iCol);
	}
};
