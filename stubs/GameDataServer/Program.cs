// Stand-in for the game-data server that GameEventTracker posts its event batches and screenshots to.
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

public static class GameDataServer
{
	private static readonly object fileLock = new object();

	public static async Task Main(string[] args)
	{
		if (args.Length < 2 || !int.TryParse(args[0], out int port))
		{
			Console.Error.WriteLine("usage: GameDataServer PORT DATADIR");
			Environment.ExitCode = 2;
			return;
		}
		WebApplication app = await Start(port, args[1]);
		await app.WaitForShutdownAsync();
	}

	public static async Task<WebApplication> Start(int port, string dataDir)
	{
		Directory.CreateDirectory(dataDir);
		WebApplication app = WebApplication.CreateBuilder().Build();
		app.Urls.Add("http://127.0.0.1:" + port);

		app.MapPost("/GameData/UploadAppend.php", async (HttpRequest request) =>
		{
			IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : null;
			string name = form == null ? "" : Path.GetFileName(form["filename"].ToString());
			if (name == "" || !form.ContainsKey("data"))
			{
				return Results.BadRequest("error: fields filename and data are required");
			}
			lock (fileLock)
			{
				File.AppendAllText(Path.Combine(dataDir, name), form["data"].ToString());
			}
			return Results.Text("ok");
		});

		app.MapPost("/GameData/UploadScreen.php", async (HttpRequest request) =>
		{
			IFormFile file = request.HasFormContentType ? (await request.ReadFormAsync()).Files["media"] : null;
			string name = file == null ? "" : Path.GetFileName(file.FileName);
			if (name == "")
			{
				return Results.BadRequest("error: file field media is required");
			}
			using (FileStream stream = File.Create(Path.Combine(dataDir, name)))
			{
				await file.CopyToAsync(stream);
			}
			return Results.Text("ok");
		});

		await app.StartAsync();
		return app;
	}
}
