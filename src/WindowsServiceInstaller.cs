/*
 * Describes how the service is installed: one installer sets the account the process runs under
 * (LocalSystem), the other sets the service's start mode, display name and description, and both
 * are added to the Installers collection that the install tool runs.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Runtime.CompilerServices;

namespace TimeSync
{
	/// <summary> 
	/// 为Windows服务程序添加安装程序。
	/// </summary> 
	[RunInstaller(true)]
	public class WindowsServiceInstaller : Installer
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WindowsServiceInstaller()
		{
			ServiceProcessInstaller serviceProcessInstaller = new ServiceProcessInstaller();
			ServiceInstaller serviceInstaller = new ServiceInstaller();

			// Service will run under system account
			serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
			// Under LocalSystem no credentials are used, so the user name and password stay null.
			serviceProcessInstaller.Username = null;
			serviceProcessInstaller.Password = null;

			// 以服务的管理器里面显示的名称和他的功能
			serviceInstaller.DisplayName = "TimeUpdate Services";
			serviceInstaller.Description = "网络校时大师服务程序";

			// Service Information
			serviceInstaller.StartType = ServiceStartMode.Automatic;
			// 注意，下面的服务名要和服务类中设置的 ServiceName 一致。
			serviceInstaller.ServiceName = "TimeUpdate Services";


			Installers.Add(serviceProcessInstaller);
			Installers.Add(serviceInstaller);

		}

	}
}
