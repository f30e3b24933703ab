/*
 * Parses changelog text into ChangeLog values, shows each one in a pooled ChangelogPatchEntry, and
 * tracks whether the newest patch is newer than the last time the player looked. A line containing
 * "$VERSION" starts a new log, any other line starting with "$" sets that log's patch note, and
 * plain lines add change notes. UpdateChangelog runs as a coroutine and yields a frame after each
 * entry it creates, then sets LastUpdated from the first entry's date. LastChecked is loaded from
 * PlayerPrefs in Awake and saved in OnOpen, and NeedsCheck compares the two.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

namespace UI
{
    public struct ChangeLog
    {
        public string Header;
        public DateTime PatchDate;
        public List<string> ChangeNotes;
        public string PatchNote;

        public ChangeLog(string line)
        {
            // Drops the leading "$", so "$VERSION X (d)" becomes the header "VERSION X (d)".
            this.Header = line.Substring(1, line.Length - 1);
            this.ChangeNotes = new List<string>();
            this.PatchNote = string.Empty;

            // The date is the text inside the last pair of parentheses. Without both '(' and ')',
            // the computed length is negative and Substring throws ArgumentOutOfRangeException.
            var startOfDate = this.Header.LastIndexOf('(') + 1;
            var endOfDate = this.Header.LastIndexOf(')');
            var length = endOfDate - startOfDate;
            var dateString = this.Header.Substring(startOfDate, length);

            // On a parse failure, the error is logged and PatchDate is left as DateTime.MinValue.
            if (!DateTime.TryParse(dateString, out this.PatchDate))
                Debug.LogError("Failed to parse date string " + dateString);
        }

        /// <summary>
        /// ChangeLog is a struct, so a caller must write the modified copy back, as UpdateChangelog
        /// does.
        /// </summary>
        public void SetPatchnote(string note)
        {
            this.PatchNote = note;
        }
    }

	public class ChangeLogWindow : SimpleWindow<ChangeLogWindow>
	{
        public DateTime LastChecked;
        public DateTime LastUpdated;

        public GameObject LoadingSprite;

        public RectTransform Container;
        public GameObject ChangelogPrefab;

        private List<ChangelogPatchEntry> _patchEntries;

        public override string WindowName
        {
		    get
            {
				return "ChangeLogWindow";
			}
		}

        public override void Awake()
        { // We want to load this data very early, hence being in Awake instead of Initialise
            if (PlayerPrefs.HasKey("hw_changelogLastChecked"))
            {
                // DateTime.Parse throws if the saved string is malformed.
                this.LastChecked = DateTime.Parse(PlayerPrefs.GetString("hw_changelogLastChecked"));
            }

            base.Awake();
        }

	    protected override void Initialise()
        {
            this._patchEntries = new List<ChangelogPatchEntry>();
        }

		protected override void OnOpen()
        { // Player's opened the window, we want to say they've seen the latest changelog.
            this.LastChecked = DateTime.UtcNow;
            // The date is saved as a short date string in the current culture, which drops the
            // time. When reloaded, LastChecked is midnight of that UTC day, so a patch dated that
            // same day is not greater and does not count as unseen.
            PlayerPrefs.SetString("hw_changelogLastChecked", this.LastChecked.ToShortDateString());
        }

		protected override void OnClose()
        {
		}

        public IEnumerator UpdateChangelog(string data)
        {
            // Empty lines are removed when splitting, so line[0] below always exists.
            var lines = data.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            ChangeLog? currentChangeLog = null;

            var changelogCounter = 0;
            // The loop runs one index past the end and uses a synthetic "$VERSION" line there,
            // which flushes the last log.
            for (int i = 0; i <= lines.Length; i++)
            {
                var line = i < lines.Length ? lines[i] : "$VERSION";

                if (line[0] == '$')
                {
                    if (line.Contains("$VERSION"))
                    {
                        if (currentChangeLog.HasValue)
                        {
                            ChangelogPatchEntry logEntry;

                            if (changelogCounter >= this._patchEntries.Count)
                            {   // Create a new entry
                                var newEntry = Instantiate(this.ChangelogPrefab).GetComponent<ChangelogPatchEntry>();
                                newEntry.transform.SetParent(this.Container);
                                this._patchEntries.Add(newEntry);
                                logEntry = this._patchEntries[changelogCounter];
                                // Yields one frame after each newly created entry.
                                yield return null;
                            }
                            else
                            {
                                logEntry = this._patchEntries[changelogCounter];
                            }

                            logEntry.gameObject.SetActive(true);
                            logEntry.SetData(currentChangeLog.Value);
                            changelogCounter++;
                        }

                        // A real version line starts a new log; the synthetic final line stores
                        // null instead of being parsed.
                        currentChangeLog = i < lines.Length ? new ChangeLog(line) : (ChangeLog?)null;
                    }
                    else if (currentChangeLog.HasValue)
                    {
                        var changeLog = currentChangeLog.Value;
                        // Strips the "$". If a version has several note lines, the last one wins.
                        // The modified struct copy is then written back.
                        changeLog.SetPatchnote(line.Substring(1, line.Length - 1));
                        currentChangeLog = changeLog;
                    }
                }
                else
                {
                    if (currentChangeLog.HasValue)
                    {
                        // ChangeNotes is a reference-type List, so adding through the Value copy
                        // changes the stored log.
                        currentChangeLog.Value.ChangeNotes.Add(line);
                    }
                    else
                    {
                        // Reached for plain lines that appear before the first version line.
                        Debug.LogError("Failed to parse changelog!");
                    }
                }
            }
            
            for (int i = changelogCounter; i < this._patchEntries.Count; i++)
            {
                this._patchEntries[i].gameObject.SetActive(false);
            }

            if (changelogCounter > 0)
            {
                // The first entry in text order is expanded, and its date becomes LastUpdated.
                this._patchEntries[0].Expand();
                this.LastUpdated = this._patchEntries[0].Log.PatchDate;
            }
        }

        public void CollapseAll()
        {
            for (int i = 0; i < this._patchEntries.Count; i++)
            {
                this._patchEntries[i].Collapse();
            }
        }

        public bool NeedsCheck()
        {
            // Example: if both dates are still default, this returns false.
            return this.LastUpdated > this.LastChecked;
        }
    }
}
