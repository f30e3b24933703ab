/*
 * Sends a text message to a Slack incoming webhook. The message is wrapped in a
 * SlackRequestObject, serialized to JSON with JsonFx, encoded as UTF-8 and handed to POST. The WWW
 * that POST returns is not kept, so callers get no reply or error back.
 */
using UnityEngine;
using System.Text;
using Pathfinding.Serialization.JsonFx;

public class PostToSlackREST {

	/// <summary>
	/// Each field name becomes a JSON key of the webhook payload. The string overload of
	/// PostMessage fills only text.
	/// </summary>
	public class SlackRequestObject
	{
		public string channel;
		public string username;
		public string text;
		public string icon_emoji;
	}

	public static void PostMessage(string message)
	{
		SlackRequestObject requestObject = new SlackRequestObject()
		{
			text = message

		};

		StringBuilder sb = new StringBuilder();
		JsonWriter writer = new JsonWriter(sb);

		writer.Write(requestObject);

		POST ("https://team.slack.example/services/hooks/incoming-webhook?token=SLACK_WEBHOOK_TOKEN", Encoding.UTF8.GetBytes(sb.ToString()));
	}

	public static void PostMessage(SlackRequestObject requestObject)
	{
		StringBuilder sb = new StringBuilder();
		JsonWriter writer = new JsonWriter(sb);

		writer.Write(requestObject);

		POST ("https://team.slack.example/services/hooks/incoming-webhook?token=SLACK_WEBHOOK_TOKEN", Encoding.UTF8.GetBytes(sb.ToString()));
	}

	/// <summary>
	/// Creating the WWW starts the request at once. With a byte body, it is sent as a POST.
	/// </summary>
	public static WWW POST(string url, byte[] data)
	{
		return new WWW(url, data);
	}
	
	public static WWW POST(string url)
	{
		return new WWW(url);
	}
	
	public static WWW POST(string url, string key, string value)
	{
		WWWForm form = new WWWForm();
		form.AddField(key, value);
		return new WWW(url, form);
	}
}
