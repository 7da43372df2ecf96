// Stand-in of the analyzer platform's data layer: the data dictionary and its parameters, plain,
// so that the Bluetooth mode can run without the platform.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Keysight.SA.Data
{
	public enum SaveRecallType { None, UserSetting }

	/// <summary>
	/// Anything kept under a key in a data dictionary and put back by a preset.
	/// </summary>
	public interface IParameter
	{
		string Key { get; set; }
		void Preset();
	}

	public interface IDataObject : IParameter
	{
		bool Enabled { get; set; }
		string DisabledErrorMessage { get; set; }
		SaveRecallType SaveRecallType { get; set; }
		event EventHandler EnabledChanged;
		event EventHandler ValueChanged;
	}

	public interface IBooleanParameter : IDataObject
	{
		bool Value { get; set; }
		bool DefaultValue { get; set; }
	}

	public interface ITimeParameter : IDataObject
	{
		double Value { get; set; }
		double DefaultValue { get; set; }
	}

	public interface IRelativeAmplitudeParameter : IDataObject { }

	public interface IEnumParameter : IDataObject
	{
		object Value { get; set; }
		object DefaultValue { get; set; }
		IFormatProvider FormatProvider { get; set; }
		bool WrapAround { get; set; }
	}

	public interface IEnumParameter<T> : IEnumParameter
	{
		new T Value { get; set; }
		new T DefaultValue { get; set; }
	}

	public interface IBooleanParameterArray : IParameter
	{
		IBooleanParameter this[int index] { get; }
		int Size { get; }
	}

	public interface ITimeParameterArray : IParameter
	{
		ITimeParameter this[int index] { get; }
	}

	public interface IEnumParameterArray : IParameter
	{
		IEnumParameter this[int index] { get; }
	}

	public interface IDataContainer
	{
		IDataDictionary DataDictionary { get; }
	}

	#region Parameters
	public class Parameter<T> : IDataObject
	{
		private T m_value;
		private bool m_enabled = true;

		public event EventHandler EnabledChanged;
		public event EventHandler ValueChanged;

		public string Key { get; set; }
		public T DefaultValue { get; set; }
		public string DisabledErrorMessage { get; set; } = "Setting not available";
		public SaveRecallType SaveRecallType { get; set; }

		public T Value
		{
			get { return m_value; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(m_value, value))
					return;
				m_value = value;
				ValueChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public bool Enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				EnabledChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public void Preset()
		{
			Value = DefaultValue;
		}
	}

	public class BooleanParameter : Parameter<bool>, IBooleanParameter { }

	public class TimeParameter : Parameter<double>, ITimeParameter { }

	public class RelativeAmplitudeParameter : Parameter<double>, IRelativeAmplitudeParameter { }

	public class EnumParameter<T> : Parameter<T>, IEnumParameter<T>
	{
		public EnumParameter(bool wrapAround)
		{
			WrapAround = wrapAround;
		}

		public IFormatProvider FormatProvider { get; set; }
		public bool WrapAround { get; set; }

		object IEnumParameter.Value
		{
			get { return Value; }
			set { Value = (T)value; }
		}

		object IEnumParameter.DefaultValue
		{
			get { return DefaultValue; }
			set { DefaultValue = (T)value; }
		}
	}

	public class ParameterArray<T> : IParameter where T : IParameter
	{
		private readonly T[] m_items;

		public ParameterArray(string key, int size, Func<T> create)
		{
			Key = key;
			m_items = Enumerable.Range(0, size).Select(i => create()).ToArray();
		}

		public string Key { get; set; }
		public T this[int index] => m_items[index];
		public int Size => m_items.Length;

		public void Preset()
		{
			foreach (T item in m_items)
				item.Preset();
		}
	}

	public class BooleanParameterArray : ParameterArray<BooleanParameter>, IBooleanParameterArray
	{
		public BooleanParameterArray(string key, int size) : base(key, size, () => new BooleanParameter()) { }
		IBooleanParameter IBooleanParameterArray.this[int index] => this[index];
	}

	public class TimeParameterArray : ParameterArray<TimeParameter>, ITimeParameterArray
	{
		public TimeParameterArray(string key, int size) : base(key, size, () => new TimeParameter()) { }
		ITimeParameter ITimeParameterArray.this[int index] => this[index];
	}

	public class EnumParameterArray<TEnum> : ParameterArray<EnumParameter<TEnum>>, IEnumParameterArray
	{
		public EnumParameterArray(string key, int size) : base(key, size, () => new EnumParameter<TEnum>(false)) { }
		IEnumParameter IEnumParameterArray.this[int index] => this[index];
	}
	#endregion

	#region Dictionary
	public interface IDataDictionary
	{
		event EventHandler Presetting;
		event EventHandler Presetted;
		object this[string key] { get; set; }
		bool Contains(string key);
		void Add(string key, object value);
		T SafeGet<T>(string key);
		void Preset();
	}

	public class DataDictionary : IDataDictionary
	{
		private readonly Dictionary<string, object> m_entries = new Dictionary<string, object>();

		public event EventHandler Presetting;
		public event EventHandler Presetted;

		public object this[string key]
		{
			get
			{
				object value;
				m_entries.TryGetValue(key, out value);
				return value;
			}
			set { m_entries[key] = value; }
		}

		public bool Contains(string key) => m_entries.ContainsKey(key);

		public void Add(string key, object value) => m_entries.Add(key, value);

		public T SafeGet<T>(string key)
		{
			object value = this[key];
			if (!(value is T))
				throw new KeyNotFoundException("Data dictionary has no " + typeof(T).Name + " '" + key + "'");
			return (T)value;
		}

		public void Preset()
		{
			Presetting?.Invoke(this, EventArgs.Empty);
			foreach (IParameter parameter in m_entries.Values.OfType<IParameter>().ToList())
				parameter.Preset();
			Presetted?.Invoke(this, EventArgs.Empty);
		}
	}
	#endregion

	/// <summary>
	/// An action without a value; it runs the delegate its owner hands it.
	/// </summary>
	public class ImmediateAction
	{
		public ImmediateAction() { }

		public ImmediateAction(Delegate handler)
		{
			Handler = handler;
		}

		public Delegate Handler { get; set; }

		public void Execute()
		{
			if (Handler != null)
				Handler.DynamicInvoke();
		}
	}
}
