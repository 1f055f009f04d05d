// Stand-in of the analyzer host's SCPI and UI-action framework: a tree of SCPI nodes, their commands and
// queries, and the data elements that carry their values. Only what the NR5G mode calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.SA.Data;
using Keysight.SA.Data.Validators;

namespace Keysight.Ccl.Api.UI
{
	/// <summary>A delegate bound to the data elements that hold its arguments and its result.</summary>
	public class UIAction
	{
		private readonly Delegate _action;
		private readonly DataElement _result;
		private readonly DataElement[] _arguments;

		public UIAction(Delegate action, DataElement result, params DataElement[] arguments)
		{
			_action = action;
			_result = result;
			_arguments = arguments;
		}

		public void Invoke()
		{
			object value = _action.DynamicInvoke(_arguments.Select(a => a.Value).ToArray());
			if (_result != null)
				_result.Value = value;
		}
	}

	public class QueryUIAction : UIAction
	{
		public QueryUIAction(Delegate action, DataElement result, params DataElement[] arguments) : base(action, result, arguments) { }
	}

	public class CommandUIAction : UIAction
	{
		public CommandUIAction(Delegate action, DataElement result, params DataElement[] arguments) : base(action, result, arguments) { }
	}
}

namespace Keysight.Ccl.Api.UI.UIAdapters
{
	public class DataElement
	{
		public DataElement(object value)
		{
			Value = DefaultValue = value;
		}

		public object Value { get; set; }
		public object DefaultValue { get; }
	}

	public class StringDataElement : DataElement
	{
		public StringDataElement(string value) : base(value) { }
	}

	public class EnumDataElement : DataElement
	{
		public EnumDataElement(Enum value) : base(value) { }
	}

	public class FrequencyDataElement : DataElement
	{
		public FrequencyDataElement(double value, Accuracy accuracy, double min, double max) : base(value) { }
	}

	public class NumericSuffixDataElement : DataElement
	{
		public NumericSuffixDataElement(int value) : base(value) { }
	}
}

namespace Keysight.Ccl.Api.UI.Scpi
{
	public class ScpiException : Exception
	{
		public ScpiException(int code, string message) : base(code + ",\"" + message + "\"") { }
	}

	public abstract class ScpiParameter
	{
		protected ScpiParameter(DataElement element)
		{
			Element = element;
		}

		public DataElement Element { get; }
		public bool IsOptional { get; set; }
		public abstract object Parse(string text);
		public virtual string Format(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	public class StringParameter : ScpiParameter
	{
		public StringParameter(DataElement element) : base(element) { }
		public override object Parse(string text) => text.Trim('"', '\'');
	}

	public class EnumParameter : ScpiParameter
	{
		public EnumParameter(DataElement element) : base(element) { }
		public override object Parse(string text) => Enum.Parse(Element.DefaultValue.GetType(), text, true);
	}

	public class ScpiNumericParameter<T> : ScpiParameter
	{
		public ScpiNumericParameter(DataElement element) : base(element) { }
		public override object Parse(string text) => Convert.ChangeType(ScpiValue.ParseNumber(text), typeof(T), CultureInfo.InvariantCulture);
		public override string Format(object value) => ScpiValue.Format(value);
	}

	public class ScpiCommand
	{
		public ScpiCommand(ScpiParameter[] parameters, UIAction action)
		{
			Parameters = parameters ?? new ScpiParameter[0];
			Action = action;
		}

		public ScpiParameter[] Parameters { get; }
		public UIAction Action { get; }
	}

	public class ScpiQuery : ScpiCommand
	{
		public ScpiQuery(ScpiParameter[] parameters, UIAction action, ScpiParameter result) : base(parameters, action)
		{
			Result = result;
		}

		public ScpiParameter Result { get; }
	}

	/// <summary>A node of the tree: its mnemonic (long form; the short form is its capitals), optional when written in brackets.</summary>
	public class ScpiNode
	{
		private readonly List<ScpiNode> _children = new List<ScpiNode>();

		public ScpiNode(string mnemonic, ScpiCommand command, ScpiQuery query)
		{
			Match m = Regex.Match(mnemonic, @"^(\[)?:?([^\]<]*)\]?(<([^>]*)>)?$");
			IsOptional = m.Groups[1].Success;
			Mnemonic = m.Groups[2].Value;
			Command = command;
			Query = query;
			SetSuffixRange(m.Groups[4].Success ? m.Groups[4].Value : null);
		}

		public string Mnemonic { get; }
		public bool IsOptional { get; }
		public ScpiCommand Command { get; set; }
		public ScpiQuery Query { get; set; }
		public NumericSuffixDataElement NumericSuffix { get; set; }
		public IList<ScpiNode> Children => _children;
		public bool AcceptsSuffix { get; private set; }
		public int SuffixMin { get; private set; } = int.MinValue;
		public int SuffixMax { get; private set; } = int.MaxValue;

		/// <summary>"&lt;2&gt;" allows 1 to 2, "&lt;0,15&gt;" allows 0 to 15, "&lt;&gt;" any suffix.</summary>
		internal void SetSuffixRange(string range)
		{
			if (range == null)
				return;
			AcceptsSuffix = true;
			int[] bounds = range.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
			if (bounds.Length == 1)
			{
				SuffixMin = 1;
				SuffixMax = bounds[0];
			}
			else if (bounds.Length == 2)
			{
				SuffixMin = bounds[0];
				SuffixMax = bounds[1];
			}
		}

		public void AddChild(ScpiNode child) => _children.Add(child);

		internal bool Matches(string header, out int? suffix)
		{
			suffix = null;
			Match m = Regex.Match(header, @"^(.*?[^0-9])([0-9]+)$");
			string word = header;
			if (m.Success && (AcceptsSuffix || NumericSuffix != null) && !Fits(header))
			{
				word = m.Groups[1].Value;
				suffix = int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
			}
			return Fits(word);
		}

		private bool Fits(string word) =>
			string.Equals(word, Mnemonic, StringComparison.OrdinalIgnoreCase)
			|| string.Equals(word, new string(Mnemonic.Where(c => !char.IsLower(c)).ToArray()), StringComparison.OrdinalIgnoreCase);
	}

	public class ScpiTree
	{
		public ScpiTree()
		{
			Root = new ScpiNode("", null, null);
		}

		private ScpiNode Root { get; }

		private static IEnumerable<string> Split(string path) =>
			Regex.Matches(path, @"\[:[^\]]+\](<[^>]*>)?|:?[^:\[]+").Cast<Match>().Select(m => m.Value);

		private static string Plain(string mnemonic) => new ScpiNode(mnemonic, null, null).Mnemonic;

		/// <summary>The node at the path, written as it was registered (suffix ranges aside); null when absent.</summary>
		public ScpiNode FindNode(string path)
		{
			ScpiNode node = Root;
			foreach (string part in Split(path))
			{
				node = node.Children.FirstOrDefault(c => string.Equals(c.Mnemonic, Plain(part), StringComparison.OrdinalIgnoreCase));
				if (node == null)
					return null;
			}
			return node;
		}

		/// <summary>The node at the path, creating the missing nodes on the way.</summary>
		public ScpiNode GetOrAddNode(string path)
		{
			ScpiNode node = Root;
			foreach (string part in Split(path))
			{
				ScpiNode parsed = new ScpiNode(part, null, null);
				ScpiNode child = node.Children.FirstOrDefault(c => string.Equals(c.Mnemonic, parsed.Mnemonic, StringComparison.OrdinalIgnoreCase));
				if (child == null)
					node.AddChild(child = parsed);
				else if (parsed.AcceptsSuffix && (!child.AcceptsSuffix || child.SuffixMin == int.MinValue))
					child.SetSuffixRange(Regex.Match(part, "<([^>]*)>").Groups[1].Value);
				node = child;
			}
			return node;
		}

		/// <summary>Runs one SCPI line; returns the answer of a query, null for a command.</summary>
		public string Execute(string line)
		{
			line = line.Trim();
			int space = line.IndexOfAny(new[] { ' ', '\t' });
			string header = space < 0 ? line : line.Substring(0, space);
			string argumentText = space < 0 ? "" : line.Substring(space + 1).Trim();
			bool isQuery = header.EndsWith("?");
			if (isQuery)
				header = header.TrimEnd('?');
			string[] words = header.StartsWith("*") ? new[] { header } : header.TrimStart(':').Split(':');
			List<int?> suffixes = new List<int?>();
			ScpiNode node = Find(Root, words, 0, suffixes);
			ScpiCommand handler = node == null ? null : isQuery ? node.Query : node.Command;
			if (handler == null)
				throw new ScpiException(-113, "Undefined header");
			string[] arguments = argumentText.Length == 0 ? new string[0] : argumentText.Split(',').Select(a => a.Trim()).ToArray();
			if (arguments.Length < handler.Parameters.Count(p => !p.IsOptional))
				throw new ScpiException(-109, "Missing parameter");
			for (int i = 0; i < handler.Parameters.Length && i < arguments.Length; i++)
			{
				try { handler.Parameters[i].Element.Value = handler.Parameters[i].Parse(arguments[i]); }
				catch (Exception e) when (!(e is ScpiException)) { throw new ScpiException(-224, "Illegal parameter value"); }
			}
			if (handler is ScpiBinding binding)
				binding.Suffixes = suffixes;
			try { handler.Action.Invoke(); }
			catch (System.Reflection.TargetInvocationException e) when (!(e.InnerException is ScpiException))
			{
				if (e.InnerException is FormatException || e.InnerException is ArgumentException)
					throw new ScpiException(-224, "Illegal parameter value");
				throw new ScpiException(-200, "Execution error; " + e.InnerException?.Message);
			}
			catch (System.Reflection.TargetInvocationException e) { throw e.InnerException; }
			ScpiQuery query = isQuery ? handler as ScpiQuery : null;
			return query?.Result?.Format(query.Result.Element.Value);
		}

		private static ScpiNode Find(ScpiNode node, string[] words, int index, List<int?> suffixes)
		{
			if (index == words.Length)
				return node;
			foreach (ScpiNode child in node.Children)
			{
				if (child.Matches(words[index], out int? suffix))
				{
					ScpiNode found = Find(child, words, index + 1, suffixes);
					if (found != null)
					{
						if (suffix.HasValue && (suffix < child.SuffixMin || suffix > child.SuffixMax))
							throw new ScpiException(-114, "Header suffix out of range");
						if (child.NumericSuffix != null)
							child.NumericSuffix.Value = suffix ?? child.NumericSuffix.DefaultValue;
						suffixes.Insert(0, child.AcceptsSuffix ? suffix ?? (child.SuffixMin == int.MinValue ? 0 : child.SuffixMin) : (int?)null);
						return found;
					}
				}
			}
			foreach (ScpiNode child in node.Children.Where(c => c.IsOptional))
			{
				ScpiNode found = Find(child, words, index, suffixes);
				if (found != null)
				{
					suffixes.Insert(0, null);
					return found;
				}
			}
			return null;
		}
	}

	/// <summary>A query or command that sets or reads a parameter (or an array element) that the extender registered.</summary>
	internal class ScpiBinding : ScpiQuery
	{
		public ScpiBinding(Action action, ScpiParameter parameter)
			: base(parameter == null ? null : new[] { parameter }, new UIAction(action, null), new TextParameter(new DataElement(null)))
		{
		}

		public List<int?> Suffixes { get; set; }
	}

	internal class TextParameter : ScpiParameter
	{
		public TextParameter(DataElement element) : base(element) { }
		public override object Parse(string text) => text;
		public override string Format(object value) => ScpiValue.Format(value);
	}

	public static class ScpiValue
	{
		private static readonly Dictionary<string, double> Multipliers = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
		{
			{ "", 1 }, { "HZ", 1 }, { "KHZ", 1e3 }, { "MHZ", 1e6 }, { "MAHZ", 1e6 }, { "GHZ", 1e9 }, { "DB", 1 }, { "DBM", 1 }, { "K", 1e3 }, { "M", 1e6 }, { "G", 1e9 }
		};

		public static double ParseNumber(string text)
		{
			Match m = Regex.Match(text.Trim(), @"^([-+]?[0-9]*\.?[0-9]+(?:[eE][-+]?[0-9]+)?)\s*([A-Za-z]*)$");
			if (!m.Success || !Multipliers.TryGetValue(m.Groups[2].Value, out double multiplier))
				throw new FormatException("Not a number: " + text);
			return double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) * multiplier;
		}

		public static object Parse(string text, Type type)
		{
			if (type == typeof(bool))
				return text.Equals("ON", StringComparison.OrdinalIgnoreCase) || text.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || text == "1" ? true
					: text.Equals("OFF", StringComparison.OrdinalIgnoreCase) || text.Equals("FALSE", StringComparison.OrdinalIgnoreCase) || text == "0" ? (object)false
					: throw new FormatException("Not a boolean: " + text);
			if (type.IsEnum)
				return Enum.Parse(type, text, true);
			if (type == typeof(string))
				return text.Trim('"', '\'');
			return Convert.ChangeType(ParseNumber(text), type, CultureInfo.InvariantCulture);
		}

		public static string Format(object value) =>
			value is bool b ? (b ? "1" : "0")
			: value is double d ? d.ToString("R", CultureInfo.InvariantCulture)
			: Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	/// <summary>Records the SCPI paths of parameters; ApplicationBase.AddScpi builds their nodes.</summary>
	public class ScpiExtender
	{
		private readonly List<KeyValuePair<string, object>> _registrations = new List<KeyValuePair<string, object>>();

		public void SetScpiCommand(IParameter parameter, string path) => _registrations.Add(new KeyValuePair<string, object>(path, parameter));

		public void SetScpiAlias(IParameter parameter, string path, bool hidden, bool alias) => SetScpiCommand(parameter, path);

		/// <summary>The last numeric suffix of the path selects the element: from 1, or from 0 when zeroBased.</summary>
		public void SetArrayScpiCommand(IParameterArray array, string path, bool zeroBased) =>
			_registrations.Add(new KeyValuePair<string, object>(path, new KeyValuePair<IParameterArray, int>(array, zeroBased ? 0 : 1)));

		public void SetArrayScpiAlias(IParameterArray array, string path, bool hidden, bool alias) => SetArrayScpiCommand(array, path, false);

		/// <summary>Adds a node for every registered path. Several parameters under one path are told apart by the
		/// first numeric suffix of the path, in the order they were registered.</summary>
		public void BuildTree(ScpiTree tree)
		{
			foreach (IGrouping<string, object> group in _registrations.GroupBy(r => r.Key, r => r.Value))
			{
				List<object> targets = group.ToList();
				string[] parts = Regex.Matches(group.Key, @"\[:[^\]]+\](<[^>]*>)?|:?[^:\[]+").Cast<Match>().Select(m => m.Value).ToArray();
				int first = Array.FindIndex(parts, p => p.Contains("<"));
				int last = Array.FindLastIndex(parts, p => p.Contains("<"));
				int firstMin = first < 0 ? 0 : new ScpiNode(parts[first], null, null).SuffixMin;
				ScpiNode node = tree.GetOrAddNode(group.Key);
				Func<ScpiBinding, IParameter> resolve = binding =>
				{
					object target = targets[targets.Count > 1 ? (binding.Suffixes[first] ?? firstMin) - firstMin : 0];
					if (target is KeyValuePair<IParameterArray, int> array)
						return array.Key.GetElement((binding.Suffixes[last] ?? array.Value) - array.Value);
					return (IParameter)target;
				};
				DataElement input = new DataElement(null);
				ScpiBinding command = null, query = null;
				command = new ScpiBinding(() =>
				{
					IParameter parameter = resolve(command);
					parameter.Value = ScpiValue.Parse((string)input.Value, parameter.Value.GetType());
				}, new TextParameter(input));
				query = new ScpiBinding(() => query.Result.Element.Value = resolve(query).Value, null);
				node.Command = command;
				node.Query = query;
			}
		}
	}
}
