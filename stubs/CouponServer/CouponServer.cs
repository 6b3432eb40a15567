// Stand-in for the game's coupon server (a game's server is not rebuilt): a plain HttpListener program that
// answers the paths and form fields LocalData sends, under project/index.php/, in the XML of the C*Info structs.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

public class CouponServer
{
	class User
	{
		public int Id, ClearCount, PaidCount;	// PaidCount: the clear count that last paid a coupon
		public string Gender, Age;
		public List<Coupon> Coupons = new List<Coupon>();
	}

	class Coupon
	{
		public int UniqueIndex, ExpireTime;		// ExpireTime in Unix seconds
		public Item Item;
		public bool Used;
	}

	class Item
	{
		public int Index; public short Type; public string Name, Desc, SimpleName;
		public Item(int index, short type, string name, string desc, string simpleName) { Index = index; Type = type; Name = name; Desc = desc; SimpleName = simpleName; }
	}

	const string Prefix = "/project/index.php/";
	const string CouponUse = "Show the barcode at the counter.";

	static readonly Item[] Catalogue =
	{
		new Item(1, 0, "Coffee 10% off", "10% off any coffee.", "10%"),
		new Item(2, 1, "Free drink", "One free drink.", "FREE"),
		new Item(3, 2, "Gift cookie", "A cookie with any order.", "GIFT"),
		new Item(4, 3, "Cake 20% off", "20% off any cake.", "20%"),
	};

	static readonly string[] TermsTitles = { "Location service terms", "Service terms" };
	static readonly string[] TermsTexts =
	{
		"Location service terms<br />1. The game reads your location to find stages.<br />2. Nothing is stored.",
		"Service terms<br />1. Coupons are given for boss clears.<br />2. A coupon is used once.",
	};

	static readonly int ImageWidth = 4, ImageHeight = 2;
	static readonly byte[] BlankPng = Png(ImageWidth, ImageHeight);

	HttpListener _listener;
	Thread _thread;
	string _securityCode;
	readonly Dictionary<string, User> _usersByKey = new Dictionary<string, User>();
	readonly Dictionary<int, User> _users = new Dictionary<int, User>();
	int _lastUserId;
	int _lastUniqueIndex;

	public void Start(int port, string securityCode)
	{
		_securityCode = securityCode;
		_listener = new HttpListener();
		_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		_listener.Start();
		_thread = new Thread(Loop) { IsBackground = true };
		_thread.Start();
	}

	public void Stop()
	{
		_listener.Close();
		_thread.Join();
	}

	// One request at a time, so the state needs no lock.
	void Loop()
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = _listener.GetContext(); }
			catch (Exception) { return; }	// the listener was closed

			try { Handle(context); }
			catch (Exception e)
			{
				try { context.Response.StatusCode = 500; context.Response.Close(); Console.Error.WriteLine(e); }
				catch (Exception) { }	// the listener was closed while answering: GetContext ends the loop
			}
		}
	}

	void Handle(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		string path = request.Url.AbsolutePath;
		string files = "http://" + request.Url.Authority + "/files/";
		NameValueCollection form;
		using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			form = HttpUtility.ParseQueryString(reader.ReadToEnd());

		XElement reply = path.StartsWith(Prefix) ? Answer(path.Substring(Prefix.Length), form, files) : null;
		if (reply != null)
			Send(context.Response, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(reply.ToString()));
		else if (path == "/files/notice0.png" || path == "/files/notice1.png" || path == "/files/page0.png" || path == "/files/page1.png")
			Send(context.Response, 200, "image/png", BlankPng);
		else if (path == "/files/terms0.txt" || path == "/files/terms1.txt")
			Send(context.Response, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(TermsTexts[path == "/files/terms0.txt" ? 0 : 1]));
		else
			Send(context.Response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
	}

	static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
	{
		response.StatusCode = status;
		response.ContentType = contentType;
		response.ContentLength64 = body.Length;
		response.OutputStream.Write(body, 0, body.Length);
		response.Close();
	}

	XElement Answer(string action, NameValueCollection form, string files)
	{
		switch (action)
		{
			case "UserInfo/SetUserInfo":				return SetUserInfo(form);
			case "UserInfo/KillMonster":				return KillMonster(form);
			case "UserInfo/SetAdditionalInformation":	return SetAdditionalInformation(form);
			case "UserInfo/GetPopupInfo":				return PopupInfo(files);
			case "UserInfo/GetAccessTerms":				return AccessTerms(files);
			case "CouponInfo/GetCoupon":				return GetCoupon(form);
			case "CouponInfo/GetCouponList":			return GetCouponList(form);
			case "CouponInfo/UseCoupon":				return UseCoupon(form);
			case "CouponInfo/GetCouponImageList":		return GetCouponImageList(form);
		}
		return null;
	}

	XElement SetUserInfo(NameValueCollection form)
	{
		string key = form["is_facebook"] == "1" ? "facebook:" + form["facebook_id"] : "guest:" + form["guest_id"];
		User user;
		if (!_usersByKey.TryGetValue(key, out user))
		{
			user = new User();
			user.Id = ++_lastUserId;
			_usersByKey[key] = user;
			_users[user.Id] = user;
		}
		return UserInfo(user);
	}

	XElement KillMonster(NameValueCollection form)
	{
		User user = FindUser(form);
		if (user == null)
			return Error("user_info", "E001_NOT_EXIST");
		user.ClearCount++;
		return UserInfo(user);
	}

	XElement SetAdditionalInformation(NameValueCollection form)
	{
		User user = FindUser(form);
		if (user == null)
			return Error("user_info", "E001_NOT_EXIST");
		user.Gender = form["gender"];
		user.Age = form["age"];
		return UserInfo(user);
	}

	XElement GetCoupon(NameValueCollection form)
	{
		User user = FindUser(form);
		if (user == null)
			return Error("coupon_info", "E001_NOT_EXIST");
		if (user.ClearCount == 0 || user.ClearCount % 2 != 0)
			return Error("coupon_info", "E004_LACK_KILL_COUNT");
		if (user.PaidCount == user.ClearCount)
			return Error("coupon_info", "E006_ALREADY_GET_COUPON");

		Coupon coupon = new Coupon();
		coupon.UniqueIndex = ++_lastUniqueIndex;
		coupon.Item = Catalogue[user.Coupons.Count % Catalogue.Length];
		coupon.ExpireTime = (int)DateTimeOffset.UtcNow.AddDays(30).ToUnixTimeSeconds();
		user.Coupons.Add(coupon);
		user.PaidCount = user.ClearCount;
		return new XElement("coupon_info", CouponData(coupon));
	}

	// The user's coupons; none gives one row whose simple_name is 0 ("no coupons").
	XElement GetCouponList(NameValueCollection form)
	{
		User user = FindUser(form);
		if (user == null)
			return Error("coupon_info", "E001_NOT_EXIST");
		XElement list = new XElement("coupon_data_list");
		int count = 0;
		foreach (Coupon coupon in user.Coupons)
		{
			list.Add(CouponData(coupon));
			count++;
		}
		if (count == 0)
			list.Add(new XElement("coupon_data", new XElement("simple_name", "0")));
		return new XElement("coupon_info", new XElement("coupon_count", count), list);
	}

	XElement UseCoupon(NameValueCollection form)
	{
		User user = FindUser(form);
		int uniqueIndex;
		int.TryParse(form["unique_index"], out uniqueIndex);
		Coupon coupon = user == null ? null : user.Coupons.Find(c => c.UniqueIndex == uniqueIndex);
		if (coupon == null)
			return Error("coupon_info", "E003_NOT_EXIST");
		if (coupon.Used)
			return Error("coupon_info", "E007_ALREADY_USE_COUPON");
		coupon.Used = true;
		return new XElement("coupon_info", CouponData(coupon));
	}

	XElement GetCouponImageList(NameValueCollection form)
	{
		if (form["security_code"] != _securityCode)
			return Error("image_info", "E008_WRONG_SECURITY_CODE");
		XElement list = new XElement("image_list");
		foreach (Item item in Catalogue)
			list.Add(new XElement("image_data",
				new XElement("coupon_index", item.Index),
				new XElement("image", Convert.ToBase64String(BlankPng)),
				new XElement("image_width", ImageWidth),
				new XElement("image_height", ImageHeight)));
		return new XElement("image_info", list);
	}

	static XElement PopupInfo(string files)
	{
		XElement list = new XElement("popup_data_list");
		for (int i = 0; i < 2; i++)
			list.Add(new XElement("popup_data",
				new XElement("image_link", files + "notice" + i + ".png"),
				new XElement("web_link", files + "page" + i + ".png"),
				new XElement("start_time", 0),
				new XElement("expire_time", 60 * 24)));
		return new XElement("popup_info", list);
	}

	static XElement AccessTerms(string files)
	{
		XElement list = new XElement("terms_data_list");
		for (int i = 0; i < TermsTitles.Length; i++)
			list.Add(new XElement("terms_data",
				new XElement("terms_title", TermsTitles[i]),
				new XElement("contents", TermsTexts[i].Replace("<br />", "\n")),
				new XElement("text_link", files + "terms" + i + ".txt")));
		return new XElement("terms_info", list);
	}

	User FindUser(NameValueCollection form)
	{
		int id;
		User user;
		return int.TryParse(form["user_id"], out id) && _users.TryGetValue(id, out user) ? user : null;
	}

	static XElement UserInfo(User user)
	{
		return new XElement("user_info", new XElement("user_id", user.Id), new XElement("stage_clear_count", user.ClearCount));
	}

	static XElement Error(string root, string code)
	{
		return new XElement(root, new XElement("err_code", code));
	}

	static XElement CouponData(Coupon coupon)
	{
		return new XElement("coupon_data",
			new XElement("unique_index", coupon.UniqueIndex),
			new XElement("coupon_index", coupon.Item.Index),
			new XElement("coupon_type", coupon.Item.Type),
			new XElement("coupon_name", coupon.Item.Name),
			new XElement("expire_time", coupon.ExpireTime),
			new XElement("coupon_use", CouponUse),
			new XElement("coupon_desc", coupon.Item.Desc),
			new XElement("simple_name", coupon.Item.SimpleName));
	}

	// A white RGB PNG: signature, IHDR, one zlib IDAT of filter-0 rows, IEND.
	static byte[] Png(int width, int height)
	{
		byte[] rows = new byte[(1 + width * 3) * height];
		for (int i = 0; i < rows.Length; i++)
			rows[i] = (byte)(i % (1 + width * 3) == 0 ? 0 : 255);
		MemoryStream zipped = new MemoryStream();
		using (ZLibStream zlib = new ZLibStream(zipped, CompressionLevel.Optimal, true))
			zlib.Write(rows, 0, rows.Length);

		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
		Chunk(png, "IHDR", BigEndian((uint)width), BigEndian((uint)height), new byte[] { 8, 2, 0, 0, 0 });	// 8 bits, RGB
		Chunk(png, "IDAT", zipped.ToArray());
		Chunk(png, "IEND");
		return png.ToArray();
	}

	// Length, type, data, and the CRC-32 of type and data.
	static void Chunk(MemoryStream png, string type, params byte[][] parts)
	{
		MemoryStream body = new MemoryStream();
		body.Write(Encoding.ASCII.GetBytes(type), 0, 4);
		foreach (byte[] part in parts)
			body.Write(part, 0, part.Length);
		byte[] bytes = body.ToArray();
		uint crc = 0xFFFFFFFF;
		foreach (byte b in bytes)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++)
				crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
		}
		png.Write(BigEndian((uint)bytes.Length - 4), 0, 4);
		png.Write(bytes, 0, bytes.Length);
		png.Write(BigEndian(crc ^ 0xFFFFFFFF), 0, 4);
	}

	static byte[] BigEndian(uint value)
	{
		return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
	}
}

static class Program
{
	// Settings: COUPON_SERVER_PORT (default 52321), COUPON_SECURITY_CODE (default the code LocalData sends).
	static void Main()
	{
		string portText = Environment.GetEnvironmentVariable("COUPON_SERVER_PORT");
		int port = string.IsNullOrEmpty(portText) ? 52321 : int.Parse(portText);
		CouponServer server = new CouponServer();
		server.Start(port, Environment.GetEnvironmentVariable("COUPON_SECURITY_CODE") ?? "SECURITY_CODE_PLACEHOLDER");
		Console.WriteLine("Coupon server stand-in on http://127.0.0.1:" + port + "/project/index.php/");
		Thread.Sleep(Timeout.Infinite);	// until killed
	}
}
