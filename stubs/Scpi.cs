// Stand-in of the analyzer platform's SCPI layer: a plain parser and command tree that lets the
// Bluetooth mode serve its remote commands without the platform.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.SA.Data;

namespace Keysight.Ccl.Api.UI
{
	public interface IStepProvider { }

	public class LinearSequenceProvider : IStepProvider
	{
		public LinearSequenceProvider(double step)
		{
			Step = step;
		}

		public double Step { get; }
	}

	public class Accuracy
	{
		public Accuracy(int digits)
		{
			Digits = digits;
		}

		public int Digits { get; }
	}

	public static class AccuracyFactory
	{
		public static Accuracy Relative(int digits) => new Accuracy(digits);
	}

	public class TimeDataElement
	{
		public TimeDataElement(double defaultValue, Accuracy accuracy, double min, double max)
		{
			DefaultValue = defaultValue;
			Accuracy = accuracy;
			Min = min;
			Max = max;
		}

		public double DefaultValue { get; }
		public Accuracy Accuracy { get; }
		public double Min { get; }
		public double Max { get; }
		public IStepProvider StepProvider { get; set; }
	}

	public class EnumDataElement
	{
		public EnumDataElement(Enum defaultValue)
		{
			DefaultValue = defaultValue;
		}

		public Enum DefaultValue { get; }
	}

	public class BooleanDataElement
	{
		public BooleanDataElement(bool defaultValue)
		{
			DefaultValue = defaultValue;
		}

		public bool DefaultValue { get; }
	}
}

namespace Keysight.Ccl.Api.UI.UIAdapters
{
	using Keysight.Ccl.Api.UI.Scpi;

	public class CommandUIAction
	{
		private readonly Delegate m_handler;
		private readonly IDataObject m_dataObject;

		/// <param name="dataObject">The data object that the command sets, refused while it is disabled.</param>
		public CommandUIAction(Delegate handler, IDataObject dataObject, object dataElement)
		{
			m_handler = handler;
			m_dataObject = dataObject;
		}

		public void Invoke(params object[] args)
		{
			if (m_dataObject != null && !m_dataObject.Enabled)
				throw new ScpiException(-221, "Settings conflict;" + m_dataObject.DisabledErrorMessage);
			m_handler.DynamicInvoke(args);
		}
	}

	public class QueryUIAction
	{
		private readonly Delegate m_handler;

		public QueryUIAction(Delegate handler, IDataObject dataObject, object dataElement)
		{
			m_handler = handler;
		}

		/// <summary>
		/// The value comes back through the delegate's out parameter, or as its result.
		/// </summary>
		public object Query()
		{
			object[] args = new object[m_handler.Method.GetParameters().Length];
			object result = m_handler.DynamicInvoke(args);
			return args.Length > 0 ? args[0] : result;
		}
	}
}

namespace Keysight.Ccl.Api.UI.Scpi
{
	public class ScpiException : Exception
	{
		public ScpiException(int code, string message) : base(message)
		{
			Code = code;
		}

		public int Code { get; }
	}

	#region Parameters
	public abstract class ScpiParameter
	{
		public abstract object Parse(string text);
		public abstract string Format(object value);
	}

	/// <summary>
	/// An enum value, given as a unique prefix of its name.
	/// </summary>
	public class EnumParameter : ScpiParameter
	{
		private readonly Type m_type;

		public EnumParameter(EnumDataElement element)
		{
			m_type = element.DefaultValue.GetType();
		}

		public override object Parse(string text)
		{
			string[] names = Enum.GetNames(m_type).Where(n => n.StartsWith(text, StringComparison.OrdinalIgnoreCase)).ToArray();
			if (text.Length == 0 || names.Length != 1)
				throw new ScpiException(-224, "Illegal parameter value");
			return Enum.Parse(m_type, names[0]);
		}

		public override string Format(object value) => value.ToString().ToUpperInvariant();
	}

	public class BoolParameter : ScpiParameter
	{
		public BoolParameter(BooleanDataElement element) { }

		public override object Parse(string text)
		{
			switch (text.ToUpperInvariant())
			{
				case "ON":
				case "1":
					return true;
				case "OFF":
				case "0":
					return false;
			}
			throw new ScpiException(-224, "Illegal parameter value");
		}

		public override string Format(object value) => (bool)value ? "1" : "0";
	}

	/// <summary>
	/// A time with an optional unit, clipped to the element's range.
	/// </summary>
	public class ScpiNumericParameter<T> : ScpiParameter
	{
		private static readonly Dictionary<string, double> s_units = new Dictionary<string, double>
		{
			{ "", 1 }, { "S", 1 }, { "MS", 1e-3 }, { "US", 1e-6 }, { "NS", 1e-9 },
		};
		private readonly TimeDataElement m_element;

		public ScpiNumericParameter(TimeDataElement element)
		{
			m_element = element;
		}

		public bool DefaultEnabled { get; set; }

		public override object Parse(string text)
		{
			double value = m_element.DefaultValue;
			if (!DefaultEnabled || !ScpiTree.MatchesMnemonic("DEFault", text))
			{
				Match match = Regex.Match(text, @"^([-+]?(?:\d+\.?\d*|\.\d+)(?:E[-+]?\d+)?)\s*([MUN]?S)?$", RegexOptions.IgnoreCase);
				if (!match.Success)
					throw new ScpiException(-104, "Data type error");
				value = double.Parse(match.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture)
					* s_units[match.Groups[2].Value.ToUpperInvariant()];
				value = Math.Max(m_element.Min, Math.Min(m_element.Max, value));
			}
			return Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}

		public override string Format(object value)
		{
			return Convert.ToDouble(value).ToString("G" + m_element.Accuracy.Digits, CultureInfo.InvariantCulture);
		}
	}
	#endregion

	#region Tree
	public class ScpiCommand
	{
		private readonly ScpiParameter m_parameter;
		private readonly CommandUIAction m_action;

		public ScpiCommand(ScpiParameter parameter, CommandUIAction action)
		{
			m_parameter = parameter;
			m_action = action;
		}

		public void Execute(string[] args)
		{
			if (m_parameter == null)
				m_action.Invoke();
			else if (args.Length == 0)
				throw new ScpiException(-109, "Missing parameter");
			else
				m_action.Invoke(m_parameter.Parse(args[0]));
		}
	}

	public class ScpiQuery
	{
		private readonly QueryUIAction m_action;
		private readonly ScpiParameter m_result;

		public ScpiQuery(ScpiParameter argument, QueryUIAction action, ScpiParameter result)
		{
			m_action = action;
			m_result = result;
		}

		public string Execute() => m_result.Format(m_action.Query());
	}

	public class ScpiNode
	{
		private readonly List<ScpiNode> m_children = new List<ScpiNode>();

		public ScpiNode(string name, ScpiCommand command = null, ScpiQuery query = null)
		{
			// "[:SEQuence]" is an optional node that a header may leave out.
			Optional = name.StartsWith("[");
			Name = name.Trim('[', ':', ']');
			Command = command;
			Query = query;
		}

		public string Name { get; }
		public bool Optional { get; }
		public ScpiCommand Command { get; set; }
		public ScpiQuery Query { get; set; }
		public IEnumerable<ScpiNode> Children => m_children;

		public void AddChild(ScpiNode child)
		{
			m_children.RemoveAll(c => c.Name.Equals(child.Name, StringComparison.OrdinalIgnoreCase));
			m_children.Add(child);
		}

		internal ScpiNode Child(string name)
		{
			return m_children.FirstOrDefault(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
		}
	}

	public class ScpiTree
	{
		private readonly ScpiNode m_root = new ScpiNode("");

		/// <summary>
		/// True when the text is the mnemonic's short form (its capitals) or its long form.
		/// </summary>
		public static bool MatchesMnemonic(string mnemonic, string text)
		{
			string shortForm = new string(mnemonic.Where(c => !char.IsLower(c)).ToArray());
			return text.Equals(shortForm, StringComparison.OrdinalIgnoreCase) || text.Equals(mnemonic, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Finds the node of a path such as "TRIGger[:SEQuence]:DELay", or null.
		/// </summary>
		public ScpiNode FindNode(string path)
		{
			ScpiNode node = m_root;
			foreach (Match segment in Segments(path))
			{
				node = node.Child(segment.Groups[2].Value);
				if (node == null)
					break;
			}
			return node;
		}

		/// <summary>
		/// Returns the node of a path, making the nodes that are missing.
		/// </summary>
		public ScpiNode AddNode(string path)
		{
			ScpiNode node = m_root;
			foreach (Match segment in Segments(path))
			{
				ScpiNode child = node.Child(segment.Groups[2].Value);
				if (child == null)
					node.AddChild(child = new ScpiNode(segment.Value));
				node = child;
			}
			return node;
		}

		public void AddCommand(string path, Action action)
		{
			AddNode(path).Command = new ScpiCommand(null, new CommandUIAction(action, null, null));
		}

		public void AddQuery(string path, Func<object> query, ScpiParameter result)
		{
			AddNode(path).Query = new ScpiQuery(null, new QueryUIAction(query, null, null), result);
		}

		/// <summary>
		/// Runs one line; returns a query's reply, an error line, or null.
		/// </summary>
		public string Execute(string line)
		{
			line = line.Trim();
			if (line.Length == 0)
				return null;
			int space = line.IndexOfAny(new[] { ' ', '\t' });
			string header = space < 0 ? line : line.Substring(0, space);
			string[] args = space < 0 ? new string[0] : line.Substring(space + 1).Split(',').Select(a => a.Trim()).ToArray();
			bool query = header.EndsWith("?");
			try
			{
				ScpiNode node = Find(m_root, header.TrimEnd('?').TrimStart(':').Split(':'), 0, query);
				if (node == null)
					throw new ScpiException(-113, "Undefined header");
				if (query)
					return node.Query.Execute();
				node.Command.Execute(args);
				return null;
			}
			catch (Exception e)
			{
				while (e is TargetInvocationException && e.InnerException != null)
					e = e.InnerException;
				ScpiException error = e as ScpiException ?? new ScpiException(-200, "Execution error;" + e.Message);
				return string.Format("{0},\"{1}\"", error.Code, error.Message);
			}
		}

		private static MatchCollection Segments(string path) => Regex.Matches(path, @"(\[)?:?(\w+)\]?");

		private static ScpiNode Find(ScpiNode node, string[] parts, int index, bool query)
		{
			if (index == parts.Length && (query ? (object)node.Query : node.Command) != null)
				return node;
			foreach (ScpiNode child in node.Children)
			{
				ScpiNode found = index < parts.Length && MatchesMnemonic(child.Name, parts[index])
					? Find(child, parts, index + 1, query) : null;
				if (found == null && child.Optional)
					found = Find(child, parts, index, query);
				if (found != null)
					return found;
			}
			return null;
		}
	}

	/// <summary>
	/// Collects the SCPI of data objects until the application builds its tree.
	/// </summary>
	public class ScpiExtender
	{
		private readonly List<Action<ScpiTree>> m_registrations = new List<Action<ScpiTree>>();

		public void SetScpiCommand(IEnumParameter parameter, string path)
		{
			m_registrations.Add(tree => tree.AddNode(path).Command = new ScpiCommand(ScpiParameterOf(parameter),
				new CommandUIAction(new Action<object>(value => parameter.Value = value), parameter, null)));
		}

		public void SetScpiQuery(IEnumParameter parameter, string path)
		{
			m_registrations.Add(tree => tree.AddQuery(path, () => parameter.Value, ScpiParameterOf(parameter)));
		}

		public void SetScpiAlias(IEnumParameter parameter, string path, bool command, bool query)
		{
			if (command)
				SetScpiCommand(parameter, path);
			if (query)
				SetScpiQuery(parameter, path);
		}

		public void SetImmediateActionCommand(ImmediateAction action, string path)
		{
			m_registrations.Add(tree => tree.AddCommand(path, action.Execute));
		}

		public void AddTo(ScpiTree tree)
		{
			foreach (Action<ScpiTree> registration in m_registrations)
				registration(tree);
		}

		private static ScpiParameter ScpiParameterOf(IEnumParameter parameter)
		{
			return new EnumParameter(new EnumDataElement((Enum)parameter.DefaultValue));
		}
	}
	#endregion
}
