/*
 * Keeps a macro text box and its key log list in step while the user edits. Backspace and Delete
 * remove either one plain black character or a whole blue bracketed token such as <Enter> or
 * [Ctrl+C]. EditDetailView then finds the key log rows that produced that text, removes them and
 * renumbers the rows that remain. The arrow keys move the cursor only within the current line. The
 * cursor handler moves the cursor out of tokens and shows the key log or the scriplet controls for
 * the line's recorded entry. The shared flags typing and evaluating are raised around the
 * programmatic selections made here, so the cursor handler skips its work while they are set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ControlLib;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using PIEHid32Net;
using PIETools.UI.Input;
using System.Xml.Serialization;


namespace MW3
{
    public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, Interfaces.MW3
    {
        #region KeyEvents
        /// <summary>
        /// Each edit first selects the character before or after the cursor and reads its colors.
        /// For a token it widens the selection to the whole bracketed text. EditDetailView then
        /// drops the matching key log rows and the selection is replaced by empty RTF.
        /// </summary>
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Marking the key handled stops the rich text box from applying its own edit or cursor
            // move, so the branches below are the only effect these keys have.
            e.Handled = true;
            // typing stays raised for the whole handler, so textBox_CursorPositionChanged treats
            // the selection changes made here as typing and doesn't reload the detail view for
            // them.
            typing = true;
            MWRichTextBox textBox = (MWRichTextBox)sender;
            int prev_cursor_loc = -1;
            // While KeyboardGlobalHook is enabled the key is still marked handled, but no branch
            // runs.
            if (!KeyboardGlobalHook.Enabled)
            {
                if (e.KeyCode == Keys.Back)//backspace
                {
                    prev_cursor_loc = textBox.SelectionStart;
                    int char_index = textBox.GetFirstCharIndexOfCurrentLine();
                    int nCurrentLine = textBox.GetLineFromCharIndex(char_index);
                    // Backspace acts only when the cursor is past the start of its line, so it
                    // never merges this line into the previous one.
                    if (prev_cursor_loc > char_index)
                    {                       
                        // evaluating is raised around each programmatic Select, so the cursor
                        // handler neither moves the cursor out of the token nor swaps the detail
                        // view while the character is probed.
                        evaluating = true;                  
                        this.Focus();
                        textBox.Select(prev_cursor_loc - 1, 1);
                        textBox.HideSelection = true;
                        textBox.Focus();
                        evaluating = false;
                        Color selecColor = textBox.SelectionColor;
                        Color selecBackColor = textBox.SelectionBackColor;
                        // Blue text on white marks a token. A closing ']' or '>' just before the
                        // cursor means the whole token ending here is removed, not only its last
                        // character.
                        if (selecColor == Color.Blue && selecBackColor == Color.White && (textBox.SelectedText == "]" || textBox.SelectedText == ">"))
                        {
                            // Walks left one character at a time until an opening '[' or '<' is
                            // found. For "ab<Enter>" with the cursor at 9 it stops at i = 3 and
                            // selects from 2 with length 9 - 3 + 1 = 7.
                            for (int i = prev_cursor_loc; i > 0; i--)
                            {
                                evaluating = true;                              
                                this.Focus();
                                textBox.Select(i - 1, 1);
                                textBox.HideSelection = true;
                                textBox.Focus();
                                evaluating = false;
                                Color colorS = textBox.SelectionColor;
                                Color backColorS = textBox.SelectionBackColor;
                                if (selecColor == Color.Blue && selecBackColor == Color.White && (textBox.SelectedText == "[" || textBox.SelectedText == "<"))
                                {
                                    evaluating = true;                                   
                                    this.Focus();
                                    textBox.Select(i - 1, prev_cursor_loc - i + 1);
                                    // EditDetailView must run while the token is still selected
                                    // and still in the line, because it matches the selected text
                                    // against the line to find the rows.
                                    EditDetailView(textBox.CurrentColumn, textBox.SelectedText, textBox.Lines[nCurrentLine]);
                                    textBox.HideSelection = true;
                                    textBox.Focus();
                                    editing = true;
                                    // Replacing the selection with empty RTF deletes the token
                                    // from the box; UpdateRecorded then runs on the changed text.
                                    textBox.InsertTextAsRtf("");
                                    UpdateRecorded(null);
                                    editing = false;
                                    evaluating = false;
                                    break;
                                }
                            }
                        }
                        else if (selecColor == Color.Black && selecBackColor == Color.White)
                        {
                            // A plain black character is removed on its own, with only its own key
                            // log rows taken out.
                            evaluating = true;                           
                            this.Focus();
                            textBox.Select(prev_cursor_loc - 1, 1);
                            EditDetailView(textBox.CurrentColumn, textBox.SelectedText, textBox.Lines[nCurrentLine]);
                            textBox.HideSelection = true;
                            textBox.Focus();
                            editing = true;
                            textBox.InsertTextAsRtf("");
                            UpdateRecorded(null);
                            editing = false;
                            evaluating = false;
                        }
                    }
                }
                else if (e.KeyCode == Keys.Delete)
                {
                    prev_cursor_loc = textBox.SelectionStart;
                    int char_index = textBox.GetFirstCharIndexOfCurrentLine();
                    int nCurrentLine = textBox.GetLineFromCharIndex(char_index);
                    int nc = 0;
                    // Lines is empty for an empty box, so the length stays 0 and the range check
                    // below rejects every position.
                    if (textBox.Lines.Count() > 0)
                        nc = textBox.Lines[nCurrentLine].Length;
                    int end_index = char_index + nc;

                    // Delete acts only when the cursor is on the current line, before its end, so
                    // it never joins this line with the next one.
                    if (prev_cursor_loc >= char_index && prev_cursor_loc < end_index)
                    {                       
                        evaluating = true;
                        this.Focus();
                        textBox.Select(prev_cursor_loc, 1);
                        textBox.HideSelection = true;
                        textBox.Focus();
                        evaluating = false;
                        Color selecColor = textBox.SelectionColor;
                        Color selecBackColor = textBox.SelectionBackColor;
                        // Mirrors Backspace: an opening '[' or '<' at the cursor means the whole
                        // token starting here is removed.
                        if (selecColor == Color.Blue && selecBackColor == Color.White && (textBox.SelectedText == "[" || textBox.SelectedText == "<"))
                        {
                            // Scans right only up to the end of the line for the closing bracket.
                            // With "<Tab>x" and the cursor at 0 it stops at i = 4 and selects 5
                            // characters from 0.
                            for (int i = prev_cursor_loc; i < end_index; i++)
                            {
                                evaluating = true;                              
                                this.Focus();
                                textBox.Select(i, 1);
                                textBox.HideSelection = true;
                                textBox.Focus();
                                evaluating = false;
                                Color colorS = textBox.SelectionColor;
                                Color backColorS = textBox.SelectionBackColor;
                                if (selecColor == Color.Blue && selecBackColor == Color.White && (textBox.SelectedText == "]" || textBox.SelectedText == ">"))
                                {
                                    evaluating = true;                                   
                                    this.Focus();
                                    textBox.Select(prev_cursor_loc, i - prev_cursor_loc + 1);
                                    EditDetailView(textBox.CurrentColumn, textBox.SelectedText, textBox.Lines[nCurrentLine]);
                                    textBox.HideSelection = true;
                                    textBox.Focus();
                                    editing = true;
                                    textBox.InsertTextAsRtf("");
                                    UpdateRecorded(null);
                                    editing = false;
                                    evaluating = false;
                                    break;
                                }
                            }
                        }
                        else if (selecColor == Color.Black && selecBackColor == Color.White)
                        {
                            evaluating = true;
                            this.Focus();
                            textBox.Select(prev_cursor_loc, 1);
                            EditDetailView(textBox.CurrentColumn, textBox.SelectedText, textBox.Lines[nCurrentLine]);
                            textBox.HideSelection = true;
                            textBox.Focus();
                            editing = true;
                            textBox.InsertTextAsRtf("");
                            UpdateRecorded(null);
                            editing = false;
                            evaluating = false;
                        }
                    }
                }
                else if (e.KeyCode == Keys.Right)
                {
                    prev_cursor_loc = textBox.SelectionStart;
                    int char_index = textBox.GetFirstCharIndexOfCurrentLine();
                    int nCurrentLine = textBox.GetLineFromCharIndex(char_index);
                    int nc = 0;
                    if (textBox.Lines.Count() > 0)
                        nc = textBox.Lines[nCurrentLine].Length;
                    // Right moves one place only while the cursor is before the line end, so it
                    // never wraps to the next line.
                    if (prev_cursor_loc < char_index + nc)
                        textBox.SelectionStart = prev_cursor_loc + 1;
                }
                else if (e.KeyCode == Keys.Left)
                {
                    prev_cursor_loc = textBox.SelectionStart;
                    int char_index = textBox.GetFirstCharIndexOfCurrentLine();
                    int nCurrentLine = textBox.GetLineFromCharIndex(char_index);
                    int nc = 0;
                    if (textBox.Lines.Count() > 0)
                        nc = textBox.Lines[nCurrentLine].Length;
                    int end_index = char_index + nc;
                    // Left moves only when the cursor is past the line start, so it never wraps to
                    // the previous line.
                    if (prev_cursor_loc > char_index)
                        textBox.SelectionStart = prev_cursor_loc - 1;
                }
            }
            // Lowered only after the branch, so every selection event fired during it still saw
            // typing set.
            typing = false;
        }
        #endregion

        #region Interaction
        /// <summary>
        /// Finds the key log rows that produced the removed text and deletes them. Rows are walked
        /// in order while pr tracks where in the line the next recorded key's text should start, so
        /// a key typed twice maps to its first and then its second occurrence. A row matches when
        /// its text starts at the selection and equals it. Modifier groups are matched as a whole
        /// and then skipped over. Afterwards the remaining rows are numbered again from 1.
        /// </summary>
        private void EditDetailView(int cursorLoc, string selection, string line)
        {
            // nCursor is compared with 0-based IndexOf positions, so cursorLoc is taken as one
            // more than the index where the selection starts.
            int nCursor = cursorLoc - 1;
            List<string> lEditRows = new List<string>();
            string strProbableKey = string.Empty;
            List<string> lProbableBracketKeys = new List<string>();
            string strProbableBracketKey = string.Empty;
            bool singleChar = false;

            #region Selections
            if (selection.Length > 1)
            {
                // The '<' test looks anywhere in the selection and the '>' test only at its last
                // character. "<Enter>" yields "Enter".
                if (selection.IndexOf('<', 0) != -1 && selection.IndexOf('>', selection.Length - 1) != -1)
                {
                    strProbableKey = selection.Replace("<", "");
                    strProbableKey = strProbableKey.Replace(">", "");
                }
                // "[F5]" yields "F5". A selection with a '+', such as "[Ctrl+C]", is split and
                // leaves strProbableBracketKey empty; such tokens match only through the modifier
                // branch, which compares the whole rebuilt token.
                if (selection.IndexOf('[', 0) != -1 && selection.IndexOf(']', selection.Length - 1) != -1)
                {
                    string strProbable = string.Empty;
                    strProbable = selection.Replace("[", "");
                    strProbable = strProbable.Replace("]", "");
                    string[] srArr = strProbable.Split(new char[] { '+' });
                    if (srArr.Count() > 1)
                    {
                        foreach (string s in srArr)
                        {
                            lProbableBracketKeys.Add(s);
                        }
                    }
                    else if (srArr.Count() == 1)
                    {
                        strProbableBracketKey = srArr[0];
                    }
                }
            }
            else if (selection.Length == 1)
            {
                // A one-character selection is matched directly against single-key Down rows.
                singleChar = true;
            }
            #endregion

            // pr is the search start in line for the next row's text. breaker ends the row loop
            // once a plain key's Down and Up rows are found.
            int pr = 0;
            bool breaker = false;
            for (int i = 0; i < ListView_KeyLog.Items.Count; i++)
            {
                // Column 1 holds the key name and column 2 the stroke, "Down" or "Up".
                string strKey = ListView_KeyLog.Items[i].SubItems[1].Text;
                string strStroke = ListView_KeyLog.Items[i].SubItems[2].Text;

                #region Modifier List Range Calculator
                int modGroupListStartIndex = -1;
                int modGroupListEndIndex = -1;
                SortedList<string, int> modGroupKeys = new SortedList<string, int>();
                bool itismod = false;
                // A modifier Down row opens a group. Rows are collected forward until the next row
                // repeats the current key or is an Up row. For LCtrl Down, C Down, C Up, LCtrl Up
                // the group is {C, LCtrl}, starting at the LCtrl row.
                if ((strKey.Contains("Ctrl") || strKey.Contains("Shift") || strKey.Contains("Alt")) && strStroke == "Down")
                {
                    for (int cc = i; cc < ListView_KeyLog.Items.Count; cc++)
                    {
                        if (cc + 1 < ListView_KeyLog.Items.Count && ListView_KeyLog.Items[cc + 1].SubItems[1].Text != strKey && ListView_KeyLog.Items[cc + 1].SubItems[2].Text != "Up")
                        {
                            if ((modGroupKeys.Count() < 1))
                                modGroupListStartIndex = cc;
                            // SortedList.Add throws if the same key name is reached twice within
                            // one run.
                            modGroupKeys.Add(ListView_KeyLog.Items[cc].SubItems[1].Text, cc);
                        }
                        else
                        {
                            modGroupKeys.Add(ListView_KeyLog.Items[cc].SubItems[1].Text, cc);
                            break;
                        }
                    }
                    // Only a group holding some non-modifier key counts as a modified stroke. A
                    // modifier pressed and released alone leaves itismod false and is handled as a
                    // plain row.
                    foreach (string s in modGroupKeys.Keys)
                    {
                        if (!s.Contains("Ctrl") && !s.Contains("Shift") && !s.Contains("Alt"))
                            itismod = true;
                    }
                }
                // The end index assumes each key in the group has a Down row and an Up row, laid
                // out as one contiguous run. For example, a group of Ctrl and C starting at row 4
                // spans rows 4 through 7 (4 + 2*2 - 1). A group whose Up rows are missing ends
                // at the last row.
                modGroupListEndIndex = Math.Min(modGroupListStartIndex + modGroupKeys.Count() * 2 - 1, ListView_KeyLog.Items.Count - 1);
                #endregion

                if (itismod)
                {
                    #region ModifiedKeyStroke

                    int shifts = 0;
                    List<string> lstKeyBits = new List<string>();
                    StringBuilder sb = new StringBuilder();
                    // The token is rebuilt in the fixed order Ctrl, Alt, Shift, then the other
                    // keys, whatever order they were pressed in. Left and right modifiers give the
                    // same name. The token is then compared with the line and the selection.
                    sb.Append('[');
                    if (modGroupKeys.ContainsKey("LCtrl") || modGroupKeys.ContainsKey("RCtrl"))
                        sb.Append("Ctrl+");
                    if (modGroupKeys.ContainsKey("LAlt") || modGroupKeys.ContainsKey("RAlt"))
                        sb.Append("Alt+");
                    if (modGroupKeys.ContainsKey("LShift") || modGroupKeys.ContainsKey("RShift"))
                        sb.Append("Shift+");
                    // SortedList yields keys in sorted order, so several non-modifier keys in one
                    // group are appended in that order with no separator. Single-character keys
                    // are upper-cased and also kept in lstKeyBits.
                    foreach (string s in modGroupKeys.Keys)
                    {
                        if (!s.Contains("Shift") && !s.Contains("Alt") && !s.Contains("Ctrl"))
                        {
                            if (s.Length == 1)
                            {
                                sb.Append(s.ToUpper());
                                lstKeyBits.Add(s.ToUpper());
                            }
                            else if (s.Length > 1)
                            {
                                sb.Append(s);
                            }
                        }
                        // shifts counts Shift keys minus Ctrl and Alt keys: LShift with a gives 1,
                        // and LShift with LCtrl gives 0.
                        if (s.Contains("Shift"))
                            shifts++;
                        else if (s.Contains("Ctrl") || s.Contains("Alt"))
                            shifts--;
                    }
                    sb.Append(']');

                    #region Edit all required rows if cursor & selection is good.
                    int index = -1;
                    // Shift with a single letter shows in the line as the bare upper-case letter,
                    // so LShift+a is matched as "A" rather than "[Shift+A]".
                    if (shifts == 1 && lstKeyBits.Count() == 1)
                    {
                        // pr moves one past the letter. If the letter is absent, index is -1 and
                        // pr falls back to 0.
                        index = line.IndexOf(lstKeyBits[0], pr);
                        pr = index + 1;
                        if (nCursor == index && (lstKeyBits[0]) == selection)
                        {
                            // Every row of the group's span, from its first Down to its computed
                            // end, is marked for removal.
                            for (int j = modGroupListStartIndex; j <= modGroupListEndIndex; j++)
                            {
                                lEditRows.Add(ListView_KeyLog.Items[j].Name);
                            }
                            break;
                        }
                    }
                    else
                    {
                        index = line.IndexOf(sb.ToString(), pr);
                        // A token not found in the line leaves pr where it was.
                        if (index != -1)
                            pr = index + sb.Length;
                        // A match needs the token to start exactly at the selection's position and
                        // to equal the whole selection, for example "[Ctrl+C]" at index 3 with
                        // cursorLoc 4.
                        if (nCursor == index && sb.ToString() == selection)
                        {
                            for (int j = modGroupListStartIndex; j <= modGroupListEndIndex; j++)
                            {
                                lEditRows.Add(ListView_KeyLog.Items[j].Name);
                            }
                            break;
                        }
                    }
                    #endregion
                    // Skips the rest of the group. For a group spanning rows 4 to 7, i becomes 7
                    // and the loop's increment moves on to row 8.
                    i = i + (modGroupListEndIndex - modGroupListStartIndex);
                    #endregion
                }
                else
                {
                    #region NonModifiedKeyCode
                    // Up rows are not matched on their own; they are removed only together with
                    // their Down row.
                    if (strStroke == "Down")
                    {
                        int len = strKey.Length;
                        int index = line.IndexOf(strKey, pr);
                        if (index != -1)
                        {
                            // A single character advances pr by one. A longer name advances it
                            // only when it sits inside <> or []: "Enter" found at 3 in
                            // "ab<Enter>c" moves pr to 9. A longer name found anywhere else leaves
                            // pr unchanged.
                            if (len == 1)
                                pr = index + 1;
                            else if (index > 0 && index + len < line.Length)
                            {
                                if (line[index - 1] == '<' && line[index + len] == '>')
                                    pr = index + len + 1;
                                else if (line[index - 1] == '[' && line[index + len] == ']')
                                    pr = index + len + 1;
                            }
                        }

                        if (singleChar)
                        {
                            // The Down row matches when its key name equals the selected character
                            // at the selection's position.
                            if (nCursor == index && (strKey) == selection)
                            {
                                lEditRows.Add(ListView_KeyLog.Items[i].Name);
                                // The first later Up row with the same key name is taken along
                                // with it. If there is no such row, breaker stays false and the
                                // scan carries on.
                                for (int j = i + 1; j < ListView_KeyLog.Items.Count; j++)
                                {
                                    string strNextKey = ListView_KeyLog.Items[j].SubItems[1].Text;
                                    string strNextStroke = ListView_KeyLog.Items[j].SubItems[2].Text;
                                    if (strNextStroke == "Up" && strNextKey == strKey)
                                    {
                                        lEditRows.Add(ListView_KeyLog.Items[j].Name);
                                        breaker = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (strProbableBracketKey != string.Empty)
                            {
                                // Since strKey must equal the probed key, this holds when the key
                                // text starts at cursorLoc, just after the opening bracket. For
                                // "x[F5]" with "[F5]" selected, nCursor is 1, cursorLoc is 2, and
                                // "F5" is found at 2.
                                if (cursorLoc + strProbableBracketKey.Length == index + len)
                                {
                                    if (strKey == strProbableBracketKey)
                                    {
                                        lEditRows.Add(ListView_KeyLog.Items[i].Name);
                                        for (int j = i + 1; j < ListView_KeyLog.Items.Count; j++)
                                        {
                                            string strNextKey = ListView_KeyLog.Items[j].SubItems[1].Text;
                                            string strNextStroke = ListView_KeyLog.Items[j].SubItems[2].Text;
                                            if (strNextStroke == "Up" && strNextKey == strKey)
                                            {
                                                lEditRows.Add(ListView_KeyLog.Items[j].Name);
                                                breaker = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (strProbableKey != string.Empty)
                            {
                                // Same test for an angle token such as "<Enter>": the key text
                                // must start right after the '<'.
                                if (cursorLoc + strProbableKey.Length == index + len)
                                {
                                    if (strKey == strProbableKey)
                                    {
                                        lEditRows.Add(ListView_KeyLog.Items[i].Name);
                                        for (int j = i + 1; j < ListView_KeyLog.Items.Count; j++)
                                        {
                                            string strNextKey = ListView_KeyLog.Items[j].SubItems[1].Text;
                                            string strNextStroke = ListView_KeyLog.Items[j].SubItems[2].Text;
                                            if (strNextStroke == "Up" && strNextKey == strKey)
                                            {
                                                lEditRows.Add(ListView_KeyLog.Items[j].Name);
                                                breaker = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (breaker)
                        {
                            break;
                        }
                    }
                    #endregion
                }
            }
            

            // Rows are removed by Name, which the renumbering below keeps unique and equal to the
            // row number.
            for (int i = 0; i < lEditRows.Count(); i++)
            {
                ListView_KeyLog.Items.RemoveByKey(lEditRows[i]);
            }

            // Column 0 and Name are set from 1 upward, so later lookups by Name stay in step with
            // row positions after removals.
            int keyNum = 1;
            for (int i = 0; i < ListView_KeyLog.Items.Count; i++)
            {
                ListView_KeyLog.Items[i].SubItems[0].Text = keyNum.ToString();
                ListView_KeyLog.Items[i].Name = keyNum.ToString();
                keyNum++;
            }
        }

        /// <summary>
        /// Clicking a different box makes it the active one and reruns the cursor logic with a null
        /// EventArgs. The cursor handler checks for that null to reset the rec-mode radio buttons.
        /// </summary>
        void textBox_Click(object sender, EventArgs e)
        {
            MWRichTextBox textBox = (MWRichTextBox)sender;
            string strUniqueNameTextBox = textBox.Tag.ToString();
            if (activeTextBox != textBox)
            {
                activeTextBox = textBox;
                textBox_CursorPositionChanged(textBox, null);
            }
        }

        /// <summary>
        /// Widens the description pane to fit its text. The Tag is compared with the Press and
        /// Release key state names to pick which split container is resized.
        /// </summary>
        void textBoxDesc_TextChanged(object sender, EventArgs e)
        {
            MWRichTextBox textBoxDesc = (MWRichTextBox)sender;
            string strKeyStateOfTextBox = textBoxDesc.Tag.ToString();
            SplitContainer splitContainer = null;
            if (strKeyStateOfTextBox == KeyState.Press.ToString())
                splitContainer = splitContainerPress;
            else if (strKeyStateOfTextBox == KeyState.Release.ToString())
                splitContainer = splitContainerRelease;
            string[] ps = textBoxDesc.Lines;
            string longest = "";
            // The longest line is chosen by character count, then measured in pixels with font f.
            for (int i = 0; i < ps.Count(); i++)
            {
                if ((ps[i].Length) > longest.Length)
                    longest = ps[i];
            }
            Graphics g = textBoxDesc.CreateGraphics();
            float width = g.MeasureString(longest, f).Width;
            // Convert.ToInt16 rounds the float width to the nearest whole number, so a width of
            // 83.6 gives a splitter distance of 94.
            splitContainer.SplitterDistance = Convert.ToInt16(width) + 10;
            g.Dispose();
        }
        #endregion

        #region TextBoxStuff
        /// <summary>
        /// Runs on each cursor move in a macro box. It first moves the cursor out of bracketed
        /// tokens and WhiteSmoke lines, then loads the detail view for the line's recorded entry.
        /// displaying skips everything, evaluating skips both parts, and typing skips the detail
        /// reload. onur skips the cursor move but forces the reload.
        /// </summary>
        void textBox_CursorPositionChanged(object sender, EventArgs e)
        {
            if (displaying)
                return;
            UpdateRecMode_All();
            MWRichTextBox textBox = (MWRichTextBox)sender;
            string strUniqueNameTextBox = textBox.Tag.ToString();
            int cursorpos = textBox.SelectionStart;
            int char_index = textBox.GetFirstCharIndexOfCurrentLine();
            int currentLine = textBox.GetLineFromCharIndex(char_index);
            string strTotalBuffer = textBox.Text;
            #region Select Block of Text
            if (!evaluating && !onur)
            {
                // On white text, the next '>' and '<' after the cursor show whether it sits inside
                // an angle token: a '>' that comes before the next '<' closes a token around the
                // cursor.
                if (textBox.SelectionBackColor == Color.White)
                {
                    int index_greater = strTotalBuffer.IndexOf(">", textBox.SelectionStart);
                    int index_lesser = strTotalBuffer.IndexOf("<", textBox.SelectionStart);
                    if (index_greater > -1 || index_lesser > -1)
                    {
                        // With no later '<', the cursor counts as inside a token only when its
                        // text is green or blue. In "ab<Enter>c<Tab>" with the cursor at 4, '>' is
                        // at 8 and '<' at 10, so the cursor moves to 9.
                        if (index_lesser > index_greater || (index_greater > index_lesser && index_lesser == -1 && (textBox.SelectionColor == Color.Green || textBox.SelectionColor == Color.Blue)))
                        {
                            // A cursor resting right before the '>' goes back to the token's '<'
                            // instead, so a one-step Left from just after a token lands in front
                            // of it. Anywhere else inside, it moves past the '>'.
                            if (textBox.SelectionStart == index_greater)
                            {
                                int posy = -1;
                                for (int i = index_greater; i >= 0; i--)
                                {
                                    if (strTotalBuffer[i] == '<')
                                    {
                                        posy = i;
                                        break;
                                    }
                                }
                                if (posy > -1)
                                    textBox.SelectionStart = posy;
                            }
                            else
                                textBox.SelectionStart = index_greater + 1;
                        }
                    }
                    // The same move is repeated for [ ] tokens. The search starts from the
                    // possibly moved cursor but runs over the text read at entry.
                    int index_greater1 = strTotalBuffer.IndexOf("]", textBox.SelectionStart);
                    int index_lesser1 = strTotalBuffer.IndexOf("[", textBox.SelectionStart);
                    if (index_greater1 > -1 || index_lesser1 > -1)
                    {
                        if (index_lesser1 > index_greater1 || (index_greater1 > index_lesser1 && index_lesser1 == -1 && (textBox.SelectionColor == Color.Green || textBox.SelectionColor == Color.Blue)))
                        {
                            if (textBox.SelectionStart == index_greater1)
                            {
                                int posy = -1;
                                for (int i = index_greater1; i >= 0; i--)
                                {
                                    if (strTotalBuffer[i] == '[')
                                    {
                                        posy = i;
                                        break;
                                    }
                                }
                                if (posy > -1)
                                    textBox.SelectionStart = posy;
                            }
                            else
                                textBox.SelectionStart = index_greater1 + 1;
                        }
                    }
                }
                else if (textBox.SelectionBackColor == Color.WhiteSmoke)
                {
                    // On a WhiteSmoke-backed line the cursor is sent to the end of the line.
                    int char_start = textBox.GetFirstCharIndexOfCurrentLine();
                    int length = textBox.Lines[currentLine].Length;
                    textBox.SelectionStart = char_start + length;
                }
            }
            #endregion

            #region Current Selection
            if ((!typing && !evaluating) || onur)
            {
                // Recorded is indexed by scope, the box's Tag and then line number. The detail
                // view loads only when the line has both a recorded entry and a text line.
                if (currentLine + 1 <= Recorded[scope][strUniqueNameTextBox].Count() && currentLine + 1 <= textBox.Lines.Count())
                {
                    // A keyboard-captured line loads its key details and then shows the key log. A
                    // line with a scriplet hides and clears the key log and shows input controls
                    // for the scriplet instead.
                    if (Recorded[scope][strUniqueNameTextBox][currentLine].KeyboardCaptured)//keyboard row selected
                    {
                        UpdateRecMode_Line(strUniqueNameTextBox, currentLine);
                        updateDetailView_keycapture(Recorded[scope][strUniqueNameTextBox][currentLine].Details);
                        UnhideKeyLog();
                    }
                    else if (!Recorded[scope][strUniqueNameTextBox][currentLine].KeyboardCaptured && Recorded[scope][strUniqueNameTextBox][currentLine].Scriplet != null)//nonkeyboard row selected
                    {
                        UpdateRecMode_Line(strUniqueNameTextBox, currentLine);
                        HideCleanKeyLog();
                        DisplayScripletDetails(Recorded[scope][strUniqueNameTextBox][currentLine].Scriplet);
                    }
                }
                else
                {
                    // textBox_Click passes a null EventArgs, so a click past the recorded lines
                    // resets the rec-mode radio buttons by checking rb_dummy.
                    if (e == null)
                    {
                        rb_dummy.Checked = true;
                        SetRadioButtonForRecMode(false);
                    }
                }
            }
            else if (typing && !evaluating || onur)
            {
                // Because && binds tighter than ||, this branch is reached only while typing
                // outside an evaluation; onur was already taken by the branch above.
                if (e == null)
                {
                    rb_dummy.Checked = true;
                    SetRadioButtonForRecMode(false);
                }
            }
            #endregion
        }
        #endregion

        #region Displayers

        /// <summary>
        /// Pulls the argument list of the named call out of a scriplet's code. The pattern is
        /// greedy, so the capture runs from the first '(' after the name to the last ')' in the
        /// code. For "m(10, 20)" and method "m" it yields "10" and " 20" before CleanInput. The
        /// method name goes into the pattern unescaped. Returns null when nothing is captured.
        /// </summary>
        private string[] ExtractParamsForCode(string rawCode, string method)
        {
            Regex r = new Regex(method + @"\((.+)\)");
            string strMethod = Regex.Match(rawCode, method + @"\((.+)\)").Groups[1].Value;
            string[] param = null;
            if (!string.IsNullOrEmpty(strMethod))
            {
                // The argument of sendUnicodeString is kept whole, since its text may contain
                // commas.
                if (method != "sendUnicodeString")
                    param = strMethod.Split(',');
                else
                    param = new string[] { strMethod };
                for (int j = 0; j < param.Count(); j++)
                {
                    param[j] = CleanInput(param[j]);
                }
            }
            return param;
        }

        /// <summary>
        /// Rebuilds the parameter controls for a scriplet line. Previous input controls are cleared
        /// first. Each user-input section then adds one control per parameter that names a GUI
        /// control, with its value read from the section's code. ImageMap.guimode chooses between
        /// methods parsed from Code (Normal) and hwmethods parsed from HWCode (Simple).
        /// </summary>
        private void DisplayScripletDetails(Scriplet scriplet)
        {
            bool hasUserInput = false;
            CleanUpScripletInputControls(true);
            List<CustomControl> scripletParams = new List<CustomControl>();
            Method method;
            string[] param;
            Parameter paramInfo;
            int order;
            string paramValue;
            foreach (Section s in scriplet.sections)
            {
                // A section with user input sets hasUserInput even when it yields no controls, so
                // a button scriplet can receive an empty list.
                if (s.userinput)
                {
                    hasUserInput = true;
                    if (ImageMap.guimode == GUIMode.Normal)
                    {
                        if (s.methods != null && s.methods.Count > 0)
                        {
                            #region Normal
                            foreach (Method m in s.methods)
                            {
                                method = m;
                                param = null;
                                param = ExtractParamsForCode(s.Code, method.name);
                                if (param != null)
                                {

                                    foreach (Parameter p in method.parameters)
                                    {
                                        paramInfo = p;
                                        order = paramInfo.order;
                                        // Parameter.order indexes the split argument list, so it
                                        // must be less than the number of arguments found in the
                                        // code.
                                        paramValue = param[order];
                                        // A null or empty GUIControl, or a name other than the
                                        // five listed, adds no control. "TextBox MultiLine" builds
                                        // a TextBox with the MultiLine flag.
                                        if (paramInfo.GUIControl != null && paramInfo.GUIControl != "")
                                        {
                                            if (paramInfo.GUIControl == "TrackBar")
                                                scripletParams.Add(new CustomControl(new TrackBar(), "", paramInfo.name, paramInfo.title, paramValue, paramInfo.unit, paramInfo.min, paramInfo.max, paramInfo.order));
                                            else if (paramInfo.GUIControl == "TextBox")
                                                scripletParams.Add(new CustomControl(new TextBox(), "", paramInfo.name, paramInfo.title, paramValue, paramInfo.unit, paramInfo.min, paramInfo.max, paramInfo.order));
                                            else if (paramInfo.GUIControl == "RadioButton")
                                                scripletParams.Add(new CustomControl(new RadioButton(), "", paramInfo.name, paramInfo.title, paramValue, paramInfo.unit, paramInfo.min, paramInfo.max, paramInfo.order));
                                            else if (paramInfo.GUIControl == "ListBox")
                                                scripletParams.Add(new CustomControl(new ListBox(), "", paramInfo.name, paramInfo.title, paramValue, paramInfo.unit, paramInfo.min, paramInfo.max, paramInfo.order));
                                            else if (paramInfo.GUIControl == "TextBox MultiLine")
                                                scripletParams.Add(new CustomControl(new TextBox(), "MultiLine", paramInfo.name, paramInfo.title, paramValue, paramInfo.unit, paramInfo.min, paramInfo.max, paramInfo.order));
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                    else if (ImageMap.guimode == GUIMode.Simple)
                    {
                        if (s.hwmethods != null && s.hwmethods.Count > 0)
                        {
                            #region Simple
                            foreach (Method m in s.hwmethods)
                            {
                                method = m;
                                param = null;
                                // Simple mode reads the same kind of parameters, matching
                                // hwmethods against HWCode.
                                param = ExtractParamsForCode(s.HWCode, method.name);
                                if (param != null)
                                {

                                    foreach (Parameter p in method.parameters)
                                    {
                                        paramInfo = p;
                                        order = paramInfo.order;
                                        paramValue = param[order];
                                        if (paramInfo.GUIControl != null && paramInfo.GUIControl != "")
                                        {
                                            if (paramInfo.GUIControl == "TrackBar")
                                                scripletParams.Add(new CustomControl(new TrackBar(), "", paramInfo.name, paramInfo.title, paramValue, paramInfo.unit, paramInfo.min, paramInfo.max, paramInfo.order));
                                            else if (paramInfo.GUIControl == "TextBox")
                                                scripletParams.Add(new CustomControl(new TextBox(), "", paramInfo.name, paramInfo.title, paramValue, paramInfo.unit, paramInfo.min, paramInfo.max, paramInfo.order));
                                            else if (paramInfo.GUIControl == "RadioButton")
                                                scripletParams.Add(new CustomControl(new RadioButton(), "", paramInfo.name, paramInfo.title, paramValue, paramInfo.unit, paramInfo.min, paramInfo.max, paramInfo.order));
                                            else if (paramInfo.GUIControl == "ListBox")
                                                scripletParams.Add(new CustomControl(new ListBox(), "", paramInfo.name, paramInfo.title, paramValue, paramInfo.unit, paramInfo.min, paramInfo.max, paramInfo.order));
                                            else if (paramInfo.GUIControl == "TextBox MultiLine")
                                                scripletParams.Add(new CustomControl(new TextBox(), "MultiLine", paramInfo.name, paramInfo.title, paramValue, paramInfo.unit, paramInfo.min, paramInfo.max, paramInfo.order));
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }
            }
            if (hasUserInput)
            {
                // Only button scriplets get the edit box and focus. For other types the old
                // controls are still cleared and nothing new is shown.
                if (scriplet.type == "button")
                {
                    CreateScripletEditBox(scripletParams);
                    FocusActiveControl();
                }
            }
        }

        /// <summary>
        /// Expand toggles the panel: a collapsed detail panel is opened again, so the function
        /// controls shown after the key log are seen.
        /// </summary>
        private void HideCleanKeyLog()
        {
            if (extendedPanelDetailView.State == ExtendedPanelState.Collapsed)
            {
                extendedPanelDetailView.Expand();
            }
            // The rows are cleared, not only hidden, and the separator checkbox is hidden along
            // with the list.
            ListView_KeyLog.Items.Clear();
            ListView_KeyLog.Visible = false;
            checkBoxSeparator.Visible = false;
        }

        /// <summary>
        /// Counterpart of HideCleanKeyLog: shows the list again and removes any scriplet controls.
        /// It doesn't fill the list; the cursor handler calls updateDetailView_keycapture just
        /// before it.
        /// </summary>
        private void UnhideKeyLog()
        {
            ListView_KeyLog.Visible = true;
            CleanUpScripletInputControls(true);
        }

        #endregion

    }
}
