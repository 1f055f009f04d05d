// Stand-in of the analyzer host's data framework (parameters, dictionaries, parameter factories).
// The real framework ships with the host program and cannot be had; this holds only what the NR5G mode calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.SA.Data.Custom;
using Keysight.SA.Data.Serializers;
using Keysight.SA.Data.Validators;

namespace Keysight.SA.Data
{
	public interface IDataObject
	{
		string Name { get; }
		object Value { get; set; }
		bool Enabled { get; set; }
		event EventHandler ValueChanged;
	}

	public interface IParameter : IDataObject
	{
		bool AllowReentrantCalls { get; set; }
		void Preset();
	}

	public interface IParameter<T> : IParameter
	{
		new T Value { get; set; }
		T DefaultValue { get; set; }
	}

	public interface IBooleanParameter : IParameter<bool> { }
	public interface IOnOffParameter : IBooleanParameter { }
	public interface IIntParameter : IParameter<int> { }

	public interface INumericParameter : IParameter<double>
	{
		double MinValue { get; set; }
		double MaxValue { get; set; }
		IStepProvider StepProvider { get; set; }
		IRpgProvider RpgProvider { get; set; }
		IEntryQuantizer EntryQuantizer { get; set; }
		Accuracy Accuracy { get; set; }
		string FormatString { get; set; }
	}

	public interface IFrequencyParameter : INumericParameter
	{
		string FormattedValue { get; }
	}

	public interface IAmplitudeParameter : INumericParameter { }
	public interface IRelativeAmplitudeParameter : INumericParameter { }

	public interface IEnumParameter : IParameter
	{
		IDictionary Members { get; }
	}

	public interface IEnumParameter<T> : IEnumParameter
	{
		new T Value { get; set; }
	}

	public interface IParameterArray
	{
		int Length { get; }
		IParameter GetElement(int index);
	}

	public interface IBooleanParameterArray : IParameterArray { IBooleanParameter this[int index] { get; } }
	public interface IFrequencyParameterArray : IParameterArray { IFrequencyParameter this[int index] { get; } }
	public interface IEnumParameterArray : IParameterArray { IEnumParameter this[int index] { get; } }

	/// <summary>What the host's DataCollector asks of an object that creates parameters.</summary>
	public interface ICollectable
	{
		void Collect(IDataDictionary dictionary, ScpiExtender scpiExtender);
	}

	public class Parameter<T> : IParameter<T>, IScpiFactoryObject
	{
		private T _value;
		private bool _changing;

		public Parameter(string name, T defaultValue)
		{
			Name = name;
			_value = DefaultValue = defaultValue;
			Enabled = true;
		}

		public string Name { get; }
		public T DefaultValue { get; set; }
		public bool Enabled { get; set; }
		public bool AllowReentrantCalls { get; set; }
		public event EventHandler ValueChanged;

		public T Value
		{
			get { return _value; }
			set
			{
				T coerced = Coerce(value);
				if (EqualityComparer<T>.Default.Equals(_value, coerced) || (_changing && !AllowReentrantCalls))
					return;
				_value = coerced;
				_changing = true;
				try { ValueChanged?.Invoke(this, EventArgs.Empty); }
				finally { _changing = false; }
			}
		}

		object IDataObject.Value
		{
			get { return Value; }
			set { Value = Convert(value); }
		}

		protected virtual T Coerce(T value) => value;
		protected virtual T Convert(object value) => (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		public virtual void Preset() => Value = DefaultValue;
	}

	public class BooleanParameter : Parameter<bool>, IOnOffParameter
	{
		public BooleanParameter(string name, bool defaultValue) : base(name, defaultValue) { }
	}

	public class IntParameter : Parameter<int>, IIntParameter
	{
		public IntParameter(string name, int defaultValue, int min, int max) : base(name, defaultValue) { MinValue = min; MaxValue = max; }
		public int MinValue { get; set; }
		public int MaxValue { get; set; }
		protected override int Coerce(int value) => Math.Max(MinValue, Math.Min(MaxValue, value));
	}

	/// <summary>Frequency, amplitude and relative amplitude parameters: a clamped double with a unit.</summary>
	public class NumericParameter : Parameter<double>, IFrequencyParameter, IAmplitudeParameter, IRelativeAmplitudeParameter
	{
		private static readonly string[] Prefixes = { "", "k", "M", "G", "T" };

		public NumericParameter(string name, double defaultValue, double min, double max, string unit) : base(name, defaultValue)
		{
			MinValue = min;
			MaxValue = max;
			Unit = unit;
		}

		public string Unit { get; }
		public double MinValue { get; set; }
		public double MaxValue { get; set; }
		public IStepProvider StepProvider { get; set; }
		public IRpgProvider RpgProvider { get; set; }
		public IEntryQuantizer EntryQuantizer { get; set; }
		public Accuracy Accuracy { get; set; }
		public string FormatString { get; set; }

		protected override double Coerce(double value) => Math.Max(MinValue, Math.Min(MaxValue, value));

		/// <summary>The value with an engineering prefix to its unit, e.g. "3.5 GHz".</summary>
		public string FormattedValue
		{
			get
			{
				double magnitude = Math.Abs(Value);
				int power = 0;
				while (power < Prefixes.Length - 1 && magnitude >= 1000)
				{
					magnitude /= 1000;
					power++;
				}
				double scaled = Value / Math.Pow(1000, power);
				return Math.Round(scaled, 9).ToString("0.#########", CultureInfo.InvariantCulture) + " " + Prefixes[power] + Unit;
			}
		}
	}

	/// <summary>An enum parameter. A value of another enum type keeps its number.</summary>
	public class EnumValueParameter : Parameter<object>, IEnumParameter
	{
		public EnumValueParameter(string name, object defaultValue) : base(name, defaultValue)
		{
			EnumType = defaultValue.GetType();
			Members = new OrderedDictionary();
			foreach (object member in Enum.GetValues(EnumType))
				Members[member.ToString()] = new EnumMemberInfo(member);
		}

		private Type EnumType { get; }
		public IDictionary Members { get; }

		protected override object Convert(object value)
		{
			object member = value is string name ? Enum.Parse(EnumType, name, true) : Enum.ToObject(EnumType, System.Convert.ToInt64(value));
			EnumMemberInfo info = Members[member.ToString()] as EnumMemberInfo;
			if (info == null || !info.Enabled)
				throw new ArgumentException(value + " is not an enabled member of " + Name);
			return member;
		}
	}

	public class EnumValueParameter<T> : EnumValueParameter, IEnumParameter<T> where T : struct
	{
		public EnumValueParameter(string name, T defaultValue) : base(name, defaultValue) { }

		T IEnumParameter<T>.Value
		{
			get { return (T)Value; }
			set { ((IDataObject)this).Value = value; }
		}
	}

	public class ParameterArray<T> : IParameterArray where T : IParameter
	{
		private readonly T[] _items;

		public ParameterArray(IEnumerable<T> items)
		{
			_items = items.ToArray();
		}
		public int Length => _items.Length;
		public T this[int index] => _items[index];
		public IParameter GetElement(int index) => _items[index];
	}

	public class BooleanParameterArray : ParameterArray<IBooleanParameter>, IBooleanParameterArray
	{
		public BooleanParameterArray(IEnumerable<IBooleanParameter> items) : base(items) { }
	}

	public class FrequencyParameterArray : ParameterArray<IFrequencyParameter>, IFrequencyParameterArray
	{
		public FrequencyParameterArray(IEnumerable<IFrequencyParameter> items) : base(items) { }
	}

	public class EnumParameterArray : ParameterArray<IEnumParameter>, IEnumParameterArray
	{
		public EnumParameterArray(IEnumerable<IEnumParameter> items) : base(items) { }
	}

	/// <summary>Named entries: parameters, parameter arrays, sub-dictionaries and any other object.</summary>
	public class DataDictionary : IDataDictionary, ISaveRecallable
	{
		private readonly Dictionary<string, object> _entries = new Dictionary<string, object>();
		private readonly List<string> _order = new List<string>();

		public DataDictionary(string name)
		{
			Name = name;
		}

		public string Name { get; }
		public IDataDictionary Parent { get; set; }
		public IEnumerable<string> Keys => _order;

		public object this[string name]
		{
			get { return _entries.TryGetValue(name, out object value) ? value : null; }
			set
			{
				if (!_entries.ContainsKey(name))
					_order.Add(name);
				_entries[name] = value;
			}
		}

		public void Add(string name, object value)
		{
			if (_entries.ContainsKey(name))
				throw new ArgumentException("An entry named " + name + " already exists");
			this[name] = value;
		}

		public bool Contains(string name) => _entries.ContainsKey(name);

		public T SafeGet<T>(string name) => this[name] is T value ? value : default(T);

		public Hashtable GetDataCollection()
		{
			Hashtable table = new Hashtable();
			foreach (string key in _order)
			{
				object entry = _entries[key];
				if (entry is IDataObject data)
					table[key] = data.Value;
				else if (entry is IParameterArray array)
					table[key] = Enumerable.Range(0, array.Length).Select(i => array.GetElement(i).Value).ToArray();
				else if (entry is ISaveRecallable child)
					table[key] = child.GetDataCollection();
			}
			return table;
		}

		public void SetDataCollection(Hashtable table)
		{
			foreach (string key in _order.ToList())
			{
				if (!table.ContainsKey(key))
					continue;
				object entry = _entries[key];
				if (entry is IDataObject data)
					data.Value = table[key];
				else if (entry is IParameterArray array && table[key] is object[] values)
					for (int i = 0; i < Math.Min(array.Length, values.Length); i++)
						array.GetElement(i).Value = values[i];
				else if (entry is ISaveRecallable child && table[key] is Hashtable childTable)
					child.SetDataCollection(childTable);
			}
		}
	}

	/// <summary>Creates parameters into a dictionary.</summary>
	public sealed class StateFactoryManager : IDisposable
	{
		private readonly IDataDictionary _dictionary;

		public StateFactoryManager(IDataDictionary dictionary, ScpiExtender scpiExtender)
		{
			_dictionary = dictionary;
		}

		private T Add<T>(string name, T item)
		{
			_dictionary.Add(name, item);
			return item;
		}

		public IBooleanParameter CreateBooleanParameter(string name, bool defaultValue) =>
			Add(name, new BooleanParameter(name, defaultValue));

		public IIntParameter CreateIntParameter(string name, int defaultValue, int min, int max) =>
			Add(name, new IntParameter(name, defaultValue, min, max));

		public IFrequencyParameter CreateFrequencyParameter(string name, double defaultValue, double min, double max) =>
			Add(name, new NumericParameter(name, defaultValue, min, max, "Hz"));

		public IEnumParameter<T> CreateEnumParameter<T>(string name, T defaultValue) where T : struct =>
			Add(name, new EnumValueParameter<T>(name, defaultValue));

		public IBooleanParameterArray CreateBooleanParameterArray(string name, int length, bool defaultValue) =>
			Add(name, new BooleanParameterArray(Enumerable.Range(0, length).Select(i => (IBooleanParameter)new BooleanParameter(name + "[" + i + "]", defaultValue))));

		public IFrequencyParameterArray CreateFrequencyParameterArray(string name, int length, double defaultValue, double min, double max) =>
			CreateFrequencyParameterArray(name, min, max, Enumerable.Repeat(defaultValue, length).ToArray());

		public IFrequencyParameterArray CreateFrequencyParameterArray(string name, double min, double max, params double[] defaultValues) =>
			Add(name, new FrequencyParameterArray(defaultValues.Select((d, i) => (IFrequencyParameter)new NumericParameter(name + "[" + i + "]", d, min, max, "Hz"))));

		public IEnumParameterArray CreateEnumParameterArray<T>(string name, int length, T defaultValue) where T : struct =>
			Add(name, new EnumParameterArray(Enumerable.Range(0, length).Select(i => (IEnumParameter)new EnumValueParameter<T>(name + "[" + i + "]", defaultValue))));

		public void Dispose() { }
	}

	public static class DataCollector
	{
		/// <summary>Lets the source create its parameters in the target: an application or a dictionary.</summary>
		public static void Collect(ICollectable source, object target, bool isGlobal, ScpiExtender scpiExtender)
		{
			IDataDictionary dictionary = target as IDataDictionary ?? ((Agilent.SA.Framework.Core.IApplication)target).DataDictionary;
			source.Collect(dictionary, scpiExtender);
		}
	}

	public interface IStepProvider { }
	public interface IRpgProvider { }
	public interface IEntryQuantizer { }
}

namespace Keysight.SA.Data.Custom
{
	public class EnumMemberInfo
	{
		public EnumMemberInfo(object enumValue)
		{
			EnumValue = enumValue;
			Enabled = DefaultEnableState = true;
		}

		public object EnumValue { get; }
		public bool Enabled { get; set; }
		public bool DefaultEnableState { get; set; }
	}
}

namespace Keysight.SA.Data.Serializers
{
	public interface IScpiFactoryObject
	{
		bool Enabled { get; set; }
	}
}

namespace Keysight.SA.Data.Validators
{
	/// <summary>How many digits a value is shown with; the stand-in shows values in full.</summary>
	public class Accuracy { }

	public static class AccuracyFactory
	{
		public static Accuracy Fixed(int digits) => new Accuracy();
		public static Accuracy Complex(int digits) => new Accuracy();
	}
}
