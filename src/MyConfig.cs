using System.Xml;
using System.Runtime.CompilerServices;

namespace TimeSync
{
	/// <summary>
	/// 对XML配置文件的操作。
	/// </summary>
	public class MyConfig
	{
		private string _FileName;
		private XmlDocument _xmlDocument;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MyConfig(string strFileName)
		{ }

		/// <summary>
		/// 指定存取的文件路径。
		/// </summary>
		public string FileName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return null;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{ }
		}

		/// <summary>
		/// 导入需要的xml配置文件。
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Open()
		{
			return true;
		}

		/// <summary>
		/// 保存xml文件。
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Save()
		{ }

		/// <summary>
		/// 获得某一个元素的内容。
		/// </summary>
		/// <param name="strName">元素名称</param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Get(string strName)
		{
			// WindowsService reads "notexist" as an absent element and otherwise parses the value
			// as whole minutes, so Time must hold digits only.
			return null;
		}

		/// <summary>
		/// 设置某一个元素的内容。
		/// </summary>
		/// <param name="strName">元素名称</param>
		/// <param name="strValue">值</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Set(string strName, string strValue)
		{ }
	}
}
