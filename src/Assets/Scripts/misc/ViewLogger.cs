/*
 * Collects per-view debug rows, keyed by network view sub-ID, while Enabled is set, and prints one
 * view's rows with their timestamps on demand. Each row records Time.time at the moment it is
 * added.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using uLink;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class ViewLogData
{
	public List<ViewLogRow> Rows;

	public ViewLogData()
	{
		Rows = new List<ViewLogRow>();
	}
}

public class ViewLogger
{
	public Dictionary<int, ViewLogData> ViewLogs;

	public bool Enabled;

	public ViewLogger()
	{
		ViewLogs = new Dictionary<int, ViewLogData>();
	}

	/// <summary>
	/// Calls to this overload are removed at compile time unless UNITY_EDITOR is defined. Only
	/// subID is used as the key, so views that share a subID also share a log.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public void AddLogRow(uLink.NetworkViewID viewId, string value)
	{
		if (!Enabled)
		{
			return;
		}
		int id = viewId.subID;
		AddLogRow(id, value);
	}

	public void AddLogRow(int id, string value)
	{
		if (!Enabled)
		{
			return;
		}
		ViewLogData viewLogData;
		// The first row for an id creates that id's log.
		if (!ViewLogs.TryGetValue(id, out viewLogData))
		{
			viewLogData = new ViewLogData();
			ViewLogs[id] = viewLogData;
		}
		viewLogData.Rows.Add(new ViewLogRow
		{
			CreateTime = Time.time,
			Description = value
		});
	}

	public void LogDeferredSpawn(uLink.NetworkViewID viewId, uLink.NetworkPlayer player)
	{
		if (!Enabled)
		{
			return;
		}
	}

	internal void AddLogRow(uLink.NetworkViewID viewId, string p, uLink.NetworkPlayer player)
	{
		if (!Enabled)
		{
		}
	}

	internal void AddLogRow(uLink.NetworkViewID viewId, string p, string append)
	{
		if (!Enabled)
		{
		}
	}

	internal void AddLogRow(uLink.NetworkViewID viewId, string p, int append)
	{
		if (!Enabled)
		{
		}
	}

	internal void AddLogRow(uLink.NetworkViewID viewId, string p, GameObject append)
	{
		if (!Enabled)
		{
		}
	}

	/// <summary>
	/// Throws KeyNotFoundException if no row was ever logged for viewId. Each line pads the
	/// fixed-point time to six characters on the left, e.g. "12.50  | spawned".
	/// </summary>
	public void DumpView(int viewId)
	{
		ViewLogData viewLogData = ViewLogs[viewId];
		StringBuilder stringBuilder = new StringBuilder("VIEWID: " + viewId + "\n");
		foreach (ViewLogRow row in viewLogData.Rows)
		{
			stringBuilder.AppendLine(string.Format("{0,-6} | {1}", row.CreateTime.ToString("F"), row.Description));
		}
		Debug.Log(stringBuilder.ToString());
	}
}
