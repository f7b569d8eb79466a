/*
 * Checks that MyConfig round-trips values through a file and yields "notexist" for absent keys,
 * and that the installer registers the service's own name.
 */
using System.IO;
using System.Linq;
using System.ServiceProcess;
using TimeSync;
using Xunit;

public class ServiceTests
{
	[Fact]
	public void SetSaveAndReadBack()
	{
		// GetTempFileName creates an empty file, which Open is expected to reject; deleting it
		// lets the next MyConfig start with no file.
		string file = Path.GetTempFileName();
		Assert.False(new MyConfig(file).Open());
		File.Delete(file);
		MyConfig config = new MyConfig(file);
		Assert.Equal("notexist", config.Get("Time"));
		config.Set("Time", "5");
		config.Save();
		MyConfig reread = new MyConfig(file);
		Assert.Equal("5", reread.Get("Time"));
		Assert.Equal("notexist", reread.Get("Other"));
		reread.Set("Time", "7");
		Assert.Equal("7", reread.Get("Time"));
	}

	[Fact]
	public void InstallerRegistersTheServiceName()
	{
		ServiceInstaller installer = new WindowsServiceInstaller().Installers.OfType<ServiceInstaller>().Single();
		Assert.Equal(new WindowsService().ServiceName, installer.ServiceName);
	}
}
