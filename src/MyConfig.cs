using System;
using System.IO;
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
		{
			FileName = strFileName;
			Open();
		}

		/// <summary>
		/// 指定存取的文件路径。
		/// </summary>
		public string FileName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _FileName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// A service does not start in its own folder, so a relative name is taken from the program's.
				_FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, value);
			}
		}

		/// <summary>
		/// 导入需要的xml配置文件。
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Open()
		{
			_xmlDocument = new XmlDocument();
			try
			{
				_xmlDocument.Load(_FileName);
				return true;
			}
			catch (Exception e) when (e is IOException || e is XmlException)
			{
				_xmlDocument = new XmlDocument();
				return false;
			}
		}

		/// <summary>
		/// 保存xml文件。
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Save()
		{
			_xmlDocument.Save(_FileName);
		}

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
			XmlElement element = _xmlDocument.DocumentElement?[strName];
			return element == null ? "notexist" : element.InnerText;
		}

		/// <summary>
		/// 设置某一个元素的内容。
		/// </summary>
		/// <param name="strName">元素名称</param>
		/// <param name="strValue">值</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Set(string strName, string strValue)
		{
			XmlElement root = _xmlDocument.DocumentElement ?? (XmlElement)_xmlDocument.AppendChild(_xmlDocument.CreateElement("Config"));
			XmlElement element = root[strName] ?? (XmlElement)root.AppendChild(_xmlDocument.CreateElement(strName));
			element.InnerText = strValue;
		}
	}
}
