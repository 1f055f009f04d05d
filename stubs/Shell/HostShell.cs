// Stand-in of the analyzer's host program. It does the host's part and no more: it constructs the NR5G mode,
// initializes it with the platform figures of App.config and the measurement named on the command line, starts
// it, then takes lines from standard input until its end, and stops and disposes the mode:
//   SCPI lines (starting with ':', '[' or '*'); NAME? / NAME[i]? / DICT/NAME? and NAME = VALUE (the front panel);
//   ENTRY.Member? / ENTRY.Method(args)? (what the host's multi-carrier measurements ask of "EntireCarrierInfo"
//   and "CommonParametersAdapterRef"; ENTRY may also name a property of the mode, e.g. CurrentMeasurement).
using System;
using System.Collections;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Agilent.SA.Application;
using Agilent.SA.Common.Log;
using Agilent.SA.InstInterfaces;
using Agilent.SA.NR5G;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.SA.Data;

namespace HostShell
{
	public sealed class HostShell : IDisposable
	{
		public HostShell(string measName, Hashtable platform)
		{
			Application = new NR5GApplication();
			Application.Initialize(new ApplicationInfo(platform), measName);
			Application.Start();
		}

		public NR5GApplication Application { get; }

		public static Hashtable PlatformFromConfig()
		{
			var settings = ConfigurationManager.AppSettings;
			return new Hashtable
			{
				{ "FreqMin", double.Parse(settings["FreqMin"], CultureInfo.InvariantCulture) },
				{ "FreqMax", double.Parse(settings["FreqMax"], CultureInfo.InvariantCulture) },
				{ "LOCanSweep", bool.Parse(settings["LOCanSweep"]) },
				{ "SingleAttenuator", bool.Parse(settings["SingleAttenuator"]) },
				{ "Model", settings["Model"] }
			};
		}

		/// <summary>Runs one line; returns what it prints, or null.</summary>
		public string Execute(string line)
		{
			line = line.Trim();
			try
			{
				if (line.StartsWith(":") || line.StartsWith("[") || line.StartsWith("*"))
					return Application.ExecuteScpi(line);
				Match call = Regex.Match(line, @"^(\w+)\.(\w+)(?:\((.*)\))?\?$");
				if (call.Success)
					return Call(Application.DataDictionary[call.Groups[1].Value] ?? typeof(NR5GApplication).GetProperty(call.Groups[1].Value)?.GetValue(Application), call.Groups[2].Value, call.Groups[3]);
				Match set = Regex.Match(line, @"^(.+?)\s*=\s*(.+)$");
				if (set.Success)
				{
					IDataObject data = Find(set.Groups[1].Value) as IDataObject ?? throw new ArgumentException("No parameter " + set.Groups[1].Value);
					data.Value = ScpiValue.Parse(set.Groups[2].Value, data.Value.GetType());
					return null;
				}
				if (line.EndsWith("?"))
				{
					object entry = Find(line.TrimEnd('?'));
					if (entry is IParameterArray array)
						return string.Join(", ", Enumerable.Range(0, array.Length).Select(i => Show(array.GetElement(i))));
					return Show(entry);
				}
				throw new ArgumentException("Unknown line: " + line);
			}
			catch (Exception e)
			{
				while (e is TargetInvocationException && e.InnerException != null)
					e = e.InnerException;
				return Log.Error(e.Message);
			}
		}

		/// <summary>An entry by its path: sub-dictionaries separated by '/', an array element by [i].</summary>
		private object Find(string path)
		{
			object entry = Application.DataDictionary;
			foreach (string part in path.Trim().Split('/'))
			{
				Match m = Regex.Match(part.Trim(), @"^(.+?)(?:\[(\d+)\])?$");
				entry = (entry as IDataDictionary)?[m.Groups[1].Value] ?? throw new ArgumentException("No entry " + path);
				if (m.Groups[2].Success)
					entry = ((IParameterArray)entry).GetElement(int.Parse(m.Groups[2].Value));
			}
			return entry;
		}

		private static string Call(object target, string member, Group argumentGroup)
		{
			if (target == null)
				throw new ArgumentException("No entry");
			if (!argumentGroup.Success)
				return Format(target.GetType().GetProperty(member).GetValue(target));
			string[] arguments = argumentGroup.Value.Length == 0 ? new string[0] : argumentGroup.Value.Split(',').Select(a => a.Trim()).ToArray();
			MethodInfo method = target.GetType().GetMethods().First(m => m.Name == member && m.GetParameters().Length == arguments.Length);
			object[] values = method.GetParameters().Select((p, i) => ScpiValue.Parse(arguments[i], p.ParameterType)).ToArray();
			return Format(method.Invoke(target, values));
		}

		private static string Show(object entry) =>
			entry is IDataObject data ? Format(data.Value) + (data.Enabled ? "" : " (disabled)") : Format(entry);

		private static string Format(object value) =>
			value == null ? "null"
			: value is bool b ? (b ? "On" : "Off")
			: value is double d ? d.ToString("R", CultureInfo.InvariantCulture)
			: value is IDataObject data ? Show(data)
			: value is IEnumerable list && !(value is string) ? string.Join(", ", list.Cast<object>().Select(Format))
			: Convert.ToString(value, CultureInfo.InvariantCulture);

		public void Dispose()
		{
			Application.Stop();
			Application.Dispose();
		}

		public static void Main(string[] args)
		{
			using (HostShell shell = new HostShell(args.Length > 0 ? string.Join(" ", args) : null, PlatformFromConfig()))
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					if (line.Trim().Length == 0)
						continue;
					string output = shell.Execute(line);
					if (output != null)
						Console.WriteLine(output);
				}
			}
		}
	}
}
