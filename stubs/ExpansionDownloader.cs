// Stand-in for the C# port of Google's APK Expansion Downloader library (ExpansionDownloader,
// .Client, .Database, .Service) in the form the project calls: GetDownloaderStringFromState gives
// a string, DownloaderService has the OnDownloadFinished event and DownloadsDatabase has
// ResetAllDownloads. There is no store here: the download service asks the licence server (the
// LicenseVerificationLibrary stand-in, which always refuses) for the files, so it ends in
// FailedUnlicensed and nothing is ever downloaded. Checking the files is the project's own job.
//
// Host side: the service runs through Context.StartService (one per process); a client
// connection binds to the running service, and the service's messages (connected, state) reach
// the client on the UI thread, run by Application.RunPendingUiActions, as a Messenger delivers
// them.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using ExpansionDownloader.Client;
using ExpansionDownloader.Database;
using ExpansionDownloader.Service;
using LicenseVerificationLibrary;
using LicenseVerificationLibrary.Obfuscator;
using LicenseVerificationLibrary.Policy;

namespace ExpansionDownloader
{
	public enum DownloaderState
	{
		Idle = 1,
		FetchingUrl = 2,
		Connecting = 3,
		Downloading = 4,
		Completed = 5,
		PausedByRequest = 7,
		PausedWifiDisabledNeedCellularPermission = 8,
		PausedNeedCellularPermission = 9,
		PausedRoaming = 12,
		PausedSdCardUnavailable = 14,
		FailedUnlicensed = 15,
		FailedFetchingUrl = 16,
		FailedCanceled = 18,
		Failed = 19,
	}

	public enum DownloadServiceRequirement
	{
		NoDownloadRequired = 0,
		LvlCheckRequired = 1,
		DownloadRequired = 2,
	}

	public class DownloadProgressInfo
	{
		public DownloadProgressInfo(long overallTotal, long overallProgress)
		{
			OverallTotal = overallTotal;
			OverallProgress = overallProgress;
		}

		public long OverallTotal { get; private set; }
		public long OverallProgress { get; private set; }
	}

	public interface IDownloaderServiceConnection
	{
		void Connect(Context context);
		void Disconnect(Context context);
		Messenger GetMessenger();
	}
}

namespace ExpansionDownloader.Client
{
	public interface IDownloaderClient
	{
		void OnServiceConnected(Messenger m);
		void OnDownloadStateChanged(DownloaderState newState);
		void OnDownloadProgress(DownloadProgressInfo progress);
	}

	internal sealed class ClientBinder : Binder
	{
		public ClientBinder(IDownloaderClient client)
		{
			Client = client;
		}

		public IDownloaderClient Client { get; private set; }
	}

	public static class ClientMarshaller
	{
		/// <summary>
		/// The client's connection to the download service of that class.
		/// </summary>
		public static IDownloaderServiceConnection CreateStub(IDownloaderClient itf, Type downloaderService)
		{
			return new Connection(itf, downloaderService);
		}

		sealed class Connection : IDownloaderServiceConnection
		{
			readonly Messenger messenger;
			readonly Type serviceType;
			DownloaderService service;

			public Connection(IDownloaderClient client, Type serviceType)
			{
				messenger = new Messenger(new ClientBinder(client));
				this.serviceType = serviceType;
			}

			public Messenger GetMessenger()
			{
				return messenger;
			}

			/// <summary>
			/// Binds to the running service; the client hears it is connected on the UI thread.
			/// </summary>
			public void Connect(Context context)
			{
				service = Context.GetRunningService(serviceType) as DownloaderService;
				if (service != null)
				{
					IDownloaderClient client = ((ClientBinder)messenger.Binder).Client;
					Messenger serviceMessenger = service.Messenger;
					Android.App.Application.PostToUiThread(() => client.OnServiceConnected(serviceMessenger));
				}
			}

			public void Disconnect(Context context)
			{
				if (service != null)
				{
					service.RemoveClient(messenger);
					service = null;
				}
			}
		}
	}
}

namespace ExpansionDownloader.Database
{
	/// <summary>
	/// What the service knows of the files to download: none, as no store answers here.
	/// </summary>
	public static class DownloadsDatabase
	{
		static readonly List<DownloadInfo> downloads = new List<DownloadInfo>();

		public static ServiceFlags Flags { get; set; }

		public static List<DownloadInfo> GetDownloads()
		{
			lock (downloads)
			{
				return new List<DownloadInfo>(downloads);
			}
		}

		/// <summary>
		/// Sets every download back to its start.
		/// </summary>
		public static void ResetAllDownloads()
		{
			lock (downloads)
			{
				foreach (DownloadInfo download in downloads)
				{
					download.CurrentBytes = 0;
				}
			}
		}

		/// <summary>
		/// True when files are known and all of them were downloaded.
		/// </summary>
		internal static bool IsComplete
		{
			get
			{
				lock (downloads)
				{
					return downloads.Count > 0 && downloads.TrueForAll(download => download.CurrentBytes == download.TotalBytes);
				}
			}
		}
	}
}

namespace ExpansionDownloader.Service
{
	[Flags]
	public enum ServiceFlags
	{
		FlagsDownloadOverCellular = 1,
	}

	public class DownloadInfo
	{
		public long TotalBytes;
		public long CurrentBytes;
	}

	public interface IDownloaderService
	{
		void RequestAbortDownload();
		void RequestPauseDownload();
		void RequestContinueDownload();
		void OnClientUpdated(Messenger clientMessenger);
	}

	internal sealed class ServiceBinder : Binder
	{
		public ServiceBinder(DownloaderService service)
		{
			Service = service;
		}

		public DownloaderService Service { get; private set; }
	}

	public static class ServiceMarshaller
	{
		/// <summary>
		/// The service behind the messenger a connected client was given.
		/// </summary>
		public static IDownloaderService CreateProxy(Messenger messenger)
		{
			return ((ServiceBinder)messenger.Binder).Service;
		}
	}

	public static class Helpers
	{
		/// <summary>
		/// The text shown for a download state.
		/// </summary>
		public static string GetDownloaderStringFromState(DownloaderState state)
		{
			switch (state)
			{
				case DownloaderState.Idle: return "Waiting for download to start";
				case DownloaderState.FetchingUrl: return "Looking for resources to download";
				case DownloaderState.Connecting: return "Connecting to the download server";
				case DownloaderState.Downloading: return "Downloading resources";
				case DownloaderState.Completed: return "Download finished";
				case DownloaderState.PausedByRequest: return "Download paused";
				case DownloaderState.PausedWifiDisabledNeedCellularPermission: return "Download paused because wifi is disabled";
				case DownloaderState.PausedNeedCellularPermission: return "Download paused because wifi is unavailable";
				case DownloaderState.PausedRoaming: return "Download paused because you are roaming";
				case DownloaderState.PausedSdCardUnavailable: return "Download paused because the external storage is unavailable";
				case DownloaderState.FailedUnlicensed: return "Download failed because you may not have purchased this app";
				case DownloaderState.FailedFetchingUrl: return "Download failed because the resources could not be found";
				case DownloaderState.FailedCanceled: return "Download cancelled";
				case DownloaderState.Failed: return "Download failed";
				default: return "Unknown error";
			}
		}
	}

	/// <summary>
	/// The download service. Each start asks the licence server for the files to fetch, with
	/// the app's public key and salt; its state goes to every client that has registered.
	/// </summary>
	public abstract class DownloaderService : Android.App.Service, IDownloaderService
	{
		readonly List<Messenger> clients = new List<Messenger>();
		DownloaderState state = DownloaderState.Idle;

		protected DownloaderService()
		{
			Messenger = new Messenger(new ServiceBinder(this));
		}

		/// <summary>
		/// Raised when all files were downloaded.
		/// </summary>
		public static event Action OnDownloadFinished;

		internal Messenger Messenger { get; private set; }

		protected abstract string AlarmReceiverClassName { get; }
		protected abstract string PublicKey { get; }
		protected abstract byte[] Salt { get; }

		public static DownloadServiceRequirement StartDownloadServiceIfRequired(Context context, PendingIntent pendingIntent, Type serviceType)
		{
			return StartIfRequired(context, serviceType);
		}

		public static DownloadServiceRequirement StartDownloadServiceIfRequired(Context context, Intent intent, Type serviceType)
		{
			return StartIfRequired(context, serviceType);
		}

		/// <summary>
		/// Starts the service unless the database has every file; the service first needs the
		/// licence server to name the files.
		/// </summary>
		static DownloadServiceRequirement StartIfRequired(Context context, Type serviceType)
		{
			if (DownloadsDatabase.IsComplete)
			{
				return DownloadServiceRequirement.NoDownloadRequired;
			}
			context.StartService(new Intent(context, serviceType));
			return DownloadServiceRequirement.LvlCheckRequired;
		}

		public override IBinder OnBind(Intent intent)
		{
			return Messenger.Binder;
		}

		public override void OnStart(Intent intent, int startId)
		{
			CheckLicense();
		}

		void CheckLicense()
		{
			SetState(DownloaderState.FetchingUrl);
			string deviceId = Android.Provider.Settings.Secure.GetString(ContentResolver, Android.Provider.Settings.Secure.AndroidId);
			ApkExpansionPolicy policy = new ApkExpansionPolicy(this, new AesObfuscator(Salt, PackageName, deviceId));
			new LicenseChecker(this, policy, PublicKey).CheckAccess(new LicenseCallback(this));
		}

		public void RequestAbortDownload()
		{
			SetState(DownloaderState.FailedCanceled);
		}

		public void RequestPauseDownload()
		{
			SetState(DownloaderState.PausedByRequest);
		}

		public void RequestContinueDownload()
		{
			CheckLicense();
		}

		/// <summary>
		/// Registers the client and sends it the current state.
		/// </summary>
		public void OnClientUpdated(Messenger clientMessenger)
		{
			lock (clients)
			{
				clients.Add(clientMessenger);
			}
			Send(clientMessenger, state);
		}

		internal void RemoveClient(Messenger clientMessenger)
		{
			lock (clients)
			{
				clients.Remove(clientMessenger);
			}
		}

		void SetState(DownloaderState newState)
		{
			state = newState;
			lock (clients)
			{
				foreach (Messenger client in clients)
				{
					Send(client, newState);
				}
			}
			if (newState == DownloaderState.Completed && OnDownloadFinished != null)
			{
				OnDownloadFinished();
			}
		}

		static void Send(Messenger clientMessenger, DownloaderState newState)
		{
			IDownloaderClient client = ((ClientBinder)clientMessenger.Binder).Client;
			Android.App.Application.PostToUiThread(() => client.OnDownloadStateChanged(newState));
		}

		sealed class LicenseCallback : ILicenseCheckerCallback
		{
			readonly DownloaderService service;

			public LicenseCallback(DownloaderService service)
			{
				this.service = service;
			}

			/// <summary>
			/// Licensed: the store names no file to fetch here, so nothing is left to download.
			/// </summary>
			public void Allow(PolicyServerResponse reason, string signedData, string signature)
			{
				service.SetState(DownloaderState.Completed);
			}

			public void DontAllow(PolicyServerResponse reason, string signedData, string signature)
			{
				service.SetState(DownloaderState.FailedUnlicensed);
			}

			public void ApplicationError(CallbackErrorCode errorCode)
			{
				service.SetState(DownloaderState.Failed);
			}
		}
	}
}
