// Stand-in for the engine API (UnityEngine): web forms posted for real over HTTP in the background.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<(string name, string value, byte[] data, string fileName, string mimeType)> parts = new List<(string, string, byte[], string, string)>();

		public void AddField(string fieldName, string value)
		{
			parts.Add((fieldName, value ?? "", null, null, null));
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			parts.Add((fieldName, null, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}
	}

	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		static readonly List<Task> sending = new List<Task>();

		volatile bool done;

		public bool isDone { get { return done; } }
		public string error { get; private set; }
		public string text { get; private set; }

		public WWW(string url, WWWForm form)
		{
			// Every form goes out as multipart/form-data here, unlike Unity's WWWForm, which sends
			// a form without binary data as application/x-www-form-urlencoded.
			var content = new MultipartFormDataContent();
			foreach (var p in form.parts)
			{
				HttpContent part = p.data == null ? new StringContent(p.value) : new ByteArrayContent(p.data);
				if (p.data != null)
					part.Headers.ContentType = MediaTypeHeaderValue.Parse(p.mimeType);
				part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = Quote(p.name), FileName = p.data == null ? null : Quote(p.fileName) };
				content.Add(part);
			}
			lock (sending)
			{
				sending.RemoveAll(t => t.IsCompleted);
				sending.Add(Task.Run(() => Send(url, content)));
			}
		}

		internal static void Finish(int milliseconds)
		{
			Task[] tasks;
			lock (sending)
			{
				tasks = sending.ToArray();
			}
			Task.WaitAll(tasks, milliseconds);
		}

		static string Quote(string s) { return "\"" + s + "\""; }

		async Task Send(string url, MultipartFormDataContent content)
		{
			try
			{
				using (HttpResponseMessage response = await client.PostAsync(url, content).ConfigureAwait(false))
				{
					text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
				text = text ?? "";
			}
			finally
			{
				content.Dispose();
				done = true;
			}
		}
	}
}
