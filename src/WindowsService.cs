using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Timers;

namespace TimeSync
{
	/// <summary>
	/// Sets the clock from the first of five time servers that answers, once at start and then on
	/// each timer tick.
	/// </summary>
	internal class WindowsService : ServiceBase
	{
		readonly string TimeServer1;
		readonly string TimeServer2;
		readonly string TimeServer3;
		readonly string TimeServer4;
		readonly string TimeServer5;

		/// <summary>
		/// Static so Main can set the interval before any service instance exists. Each constructor
		/// adds its own Elapsed handler.
		/// </summary>
		static System.Timers.Timer tmrUpdateTime = new System.Timers.Timer();    //时间定时器

		static MyConfig config = new MyConfig("Config.xml");

		[MethodImpl(MethodImplOptions.NoInlining)]
		public WindowsService()
		{
			ServiceName = "TimeUpdate Services";
			EventLog.Source = "TimeUpdate Services";
			EventLog.Log = "Application";

			// These Flags set whether or not to handle that specific
			//  type of event. Set to true if you need it, false otherwise.
			CanHandlePowerEvent = true;
			CanHandleSessionChangeEvent = true;
			CanPauseAndContinue = true;
			CanShutdown = true;
			CanStop = true;

			if (!EventLog.SourceExists("TimeUpdate Services"))
			{
				//An event source should not be created and immediately used.
				//There is a latency time to enable the source, it should be created
				//prior to executing the application that uses the source.
				//Execute this sample a second time to use the new source.
				EventLog.CreateEventSource("TimeUpdate Services", "Application");
			}

			TimeServer1 = "tick.usno.navy.mil";
			TimeServer2 = "time.nist.gov";
			TimeServer3 = "time-a.timefreq.bldrdoc.gov";
			TimeServer4 = "nist1.datum.com";
			TimeServer5 = "utcnist.colorado.edu";

			tmrUpdateTime.Elapsed += new System.Timers.ElapsedEventHandler(this.tmrUpdateTime_Elapsed);
		}

		/// <summary>
		/// The main entry point for the process
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static void Main(string[] args)
		{
			// "notexist" marks an absent Time setting. The timer is enabled only when the setting
			// is present, so without it the clock is set once at start.
			if (config.Get("Time") != "notexist")
			{
				//以1分钟为单位计的
				tmrUpdateTime.Interval = 1000 * 60 * ulong.Parse(config.Get("Time"));
				tmrUpdateTime.Enabled = true;
			}

			// "Console" runs the same start path without the service controller. ReadLine keeps
			// the process alive so timer ticks can still run. Any other argument exits at once.
			if (args.Length > 0)
			{
				switch (args[0])
				{
					case "Console":
						Console.WriteLine("Console");
						WindowsService service = new WindowsService();
						service.OnStart(null);
						Console.ReadLine();
						break;
				}
			}
			else
			{
				ServiceBase[] ServicesToRun;

				ServicesToRun = new ServiceBase[] { new WindowsService() };

				Run(ServicesToRun);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// 设置具体的操作，以便服务可以执行工作。
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnStart(string[] args)
		{
			base.OnStart(args);

			// The first sync runs on its own thread so OnStart returns to the service controller
			// without waiting on the network.
			Thread StartThread = new Thread(new ThreadStart(UpdateTimeAtStart));
			StartThread.Start();

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnStop()
		{
			base.OnStop();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnPause()
		{
			tmrUpdateTime.Enabled = false;
			base.OnPause();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnContinue()
		{
			// As in Main: the timer runs again only when the Time setting is present.
			tmrUpdateTime.Enabled = config.Get("Time") != "notexist";
			base.OnContinue();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnShutdown()
		{
			base.OnShutdown();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnCustomCommand(int command)
		{
			base.OnCustomCommand(command);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
		{
			return base.OnPowerEvent(powerStatus);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnSessionChange(SessionChangeDescription changeDescription)
		{
			base.OnSessionChange(changeDescription);
		}

		/// <summary> 
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void tmrUpdateTime_Elapsed(object sender, ElapsedEventArgs e)
		{
			RunUpdateTime();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RunUpdateTime()
		{
			// Servers are tried in order 1 to 5, each failure moving to the next. If all five fail
			// the error is dropped and the next tick tries again. The client is local, as the start
			// thread and a timer tick may run at once.
			NTPClient UpdateTime;
			try
			{
				UpdateTime = new NTPClient(TimeServer1);
				UpdateTime.Connect(true);
			}//如果服务器1没法连接则连接服务器2以此类推
			catch
			{
				try
				{
					UpdateTime = new NTPClient(TimeServer2);
					UpdateTime.Connect(true);
				}
				catch
				{
					try
					{
						UpdateTime = new NTPClient(TimeServer3);
						UpdateTime.Connect(true);
					}
					catch
					{
						try
						{
							UpdateTime = new NTPClient(TimeServer4);
							UpdateTime.Connect(true);
						}
						catch
						{
							try
							{
								UpdateTime = new NTPClient(TimeServer5);
								UpdateTime.Connect(true);
							}
							catch
							{
							}
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTimeAtStart()
		{
			RunUpdateTime();
		}
	}
}
