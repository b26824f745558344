using System;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

// ReSharper disable once CheckNamespace
#pragma warning disable 1591

namespace PRIVARA.Controls.Annotations
{
	/// <summary>
	/// Indicates that the marked type should not be reordered by e.g. [CleanupCode] dialog, if the file should be reordered.
	/// Can be applied to class, struct, enum or interface types.
	/// </summary>
	/// <example><code>
	/// [NoReorder]
	/// public class NotToBeReordered
	/// {
	/// 	public int Prop1 { get; set; }
	/// 
	/// 	public int Prop2 { get; set; }
	///
	/// 	public void M1()
	/// 	{ }
	///
	/// 	public void M2()
	/// 	{ }
	/// }
	/// </code></example>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
	public sealed class NoReorderAttribute : Attribute
	{ }

	/// <summary>
	/// XAML attribute. Indicates that the marked type is to be treated like an items control.
	/// </summary>
	/// <seealso cref="XamlItemBindingOfItemsControlAttribute"/>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class XamlItemsControlAttribute : Attribute
	{ }

	/// <summary>
	/// XAML attribute. Indicates that the property value of this attribute's usage should be considered as an items control item binding.
	/// In order to apply, this property's declaring type should be marked with <see cref="XamlItemsControlAttribute"/> attribute.
	/// </summary>
	/// <example>
	/// <code>
	/// [XamlItemsControl]
	/// public class MyCustomItemsControl : ItemsControl, ICustomInterface
	/// {
	/// 	[XamlItemBindingOfItemsControl]
	/// 	public string ItemBindingProperty { get; set; }
	/// }
	/// </code>
	/// </example>
	/// <seealso cref="XamlItemsControlAttribute"/>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class XamlItemBindingOfItemsControlAttribute : Attribute
	{ }

	/// <summary>
	/// ASP.NET attribute. Allows specifying the control type for a child tag name of an attributed class.
	/// </summary>
	/// <example>
	/// <code>
	/// [AspChildControlType("tr", typeof(AspHtmlTableRow))]
	/// [AspChildControlType("td", typeof(AspHtmlTableCell))]
	/// public class AspHtmlTable : AspHtmlControl { ... }
	/// </code>
	/// </example>
	/// <seealso cref="AspRequiredAttributeAttribute"/>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class AspChildControlTypeAttribute : Attribute
	{
		/// <summary>
		/// Tag name of a child element whose control type is given by ControlType; one attribute
		/// instance is applied per tag.
		/// </summary>
		[NotNull] public string TagName { get; private set; }

		/// <summary>
		/// Control type created for the child tag named by TagName.
		/// </summary>
		[NotNull] public Type ControlType { get; private set; }

		/// <summary>
		/// Both arguments are stored as given; the NotNull marks state the contract, nothing here
		/// checks them.
		/// </summary>
		public AspChildControlTypeAttribute([NotNull] string tagName, [NotNull] Type controlType)
		{
			TagName = tagName;
			ControlType = controlType;
		}
	}

	/// <summary>
	/// ASP.NET attribute. Apply to methods or properties handling a data field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
	public sealed class AspDataFieldAttribute : Attribute
	{ }

	/// <summary>
	/// ASP.NET attribute. Apply to methods or properties handling several data fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
	public sealed class AspDataFieldsAttribute : Attribute
	{ }

	/// <summary>
	/// ASP.NET attribute. Marks a property that refers to a method.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class AspMethodPropertyAttribute : Attribute
	{ }

	/// <summary>
	/// ASP.NET attribute. Specifies an HTML attribute that is rendered by a control.
	/// </summary>
	/// <seealso cref="AspChildControlTypeAttribute"/>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class AspRequiredAttributeAttribute : Attribute
	{
		/// <summary>
		/// Name of the HTML attribute the attributed control renders; the attribute may be applied
		/// several times per class.
		/// </summary>
		[NotNull] public string Attribute { get; private set; }

		/// <summary>
		/// The attribute name is stored as given, without validation.
		/// </summary>
		public AspRequiredAttributeAttribute([NotNull] string attribute)
		{
			Attribute = attribute;
		}
	}

	/// <summary>
	/// ASP.NET attribute. Allows specifying a type of the property.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class AspTypePropertyAttribute : Attribute
	{
		/// <summary>
		/// Flag carried by the attribute and read only through this property; it is fixed once the
		/// attribute is constructed.
		/// </summary>
		public bool CreateConstructorReferences { get; private set; }

		/// <summary>
		/// Property setters are private, so the constructor is the only place the flag is set.
		/// </summary>
		public AspTypePropertyAttribute(bool createConstructorReferences)
		{
			CreateConstructorReferences = createConstructorReferences;
		}
	}

	/// <summary>
	/// Razor attribute. Indicates that the parameter is a writer (i.e. TextWriter) parameter.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class RazorWriteMethodParameterAttribute : Attribute
	{ }

	/// <summary>
	/// Razor attribute. Declares an injected field of the given type and name.
	/// </summary>
	/// <example>
	/// <code>
	/// [RazorInjection(typeof (IHtmlHelper), "Html")]
	/// public abstract class CompiledRazorTemplateBase
	/// {
	/// }
	/// </code>
	/// </example>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class RazorInjectionAttribute : Attribute
	{
		/// <summary>
		/// Type name given as a string, so the type it names does not have to be referenced by this
		/// assembly.
		/// </summary>
		[NotNull]
		public string Type { get; private set; }

		/// <summary>
		/// Name of the injected field declared alongside Type.
		/// </summary>
		[NotNull]
		public string FieldName { get; private set; }

		/// <summary>
		/// Applied at assembly level and may appear several times, once per injected field.
		/// </summary>
		public RazorInjectionAttribute([NotNull] string type, [NotNull] string fieldName)
		{
			Type = type;
			FieldName = fieldName;
		}
	}

	/// <summary>
	/// Razor attribute. Declares a generator directive.
	/// </summary>
	/// <example>
	/// <code>
	/// [RazorDirective(&quot;model&quot;)]
	/// public abstract class CompiledRazorTemplateBase
	/// {
	/// }
	/// </code>
	/// </example>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class RazorDirectiveAttribute : Attribute
	{
		/// <summary>
		/// Directive name as plain text, for example "model" in the class example above.
		/// </summary>
		[NotNull]
		public string Directive { get; private set; }

		/// <summary>
		/// Applied at assembly level and may appear several times, once per directive.
		/// </summary>
		public RazorDirectiveAttribute([NotNull] string directive)
		{
			Directive = directive;
		}
	}

	/// <summary>
	/// Razor attribute. Indicates page inherits from specified type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class RazorPageBaseTypeAttribute : Attribute
	{
		/// <summary>
		/// Base type name as a string, always set by both constructors.
		/// </summary>
		[NotNull]
		public string BaseType { get; private set; }

		/// <summary>
		/// Null unless the two-argument constructor supplied a page name.
		/// </summary>
		[CanBeNull]
		public string PageName { get; private set; }

		/// <summary>
		/// Leaves PageName null.
		/// </summary>
		public RazorPageBaseTypeAttribute([NotNull] string baseType)
		{
			BaseType = baseType;
		}
		/// <summary>
		/// PageName is stored as passed and may itself be null.
		/// </summary>
		public RazorPageBaseTypeAttribute([NotNull] string baseType, string pageName)
		{
			BaseType = baseType;
			PageName = pageName;
		}
	}

	/// <summary>
	/// Razor attribute. Marks a helper method.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RazorHelperCommonAttribute : Attribute
	{ }

	/// <summary>
	/// Razor attribute. Marks the layout property.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class RazorLayoutAttribute : Attribute
	{ }

	/// <summary>
	/// Razor attribute. Marks a method that writes literal markup.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RazorWriteLiteralMethodAttribute : Attribute
	{ }

	/// <summary>
	/// Razor attribute. Marks a method that writes markup.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RazorWriteMethodAttribute : Attribute
	{ }
}
