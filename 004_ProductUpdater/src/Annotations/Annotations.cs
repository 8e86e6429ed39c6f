using System;

namespace ProductUpdater.Annotations
{
	public enum AssertionConditionType
	{
		IS_TRUE = 0,
		IS_FALSE = 1,
		IS_NULL = 2,
		IS_NOT_NULL = 3
	}

	/// <summary>Describes CollectionAccess type.</summary>
	[Flags]
	public enum CollectionAccessType
	{
		/// <summary>No information.</summary>
		None = 0,

		/// <summary>Reading from collection members.</summary>
		Read = 1,

		/// <summary>Modification of existing elements; doesn't affect the number of elements.</summary>
		ModifyExistingContent = 2,

		/// <summary>Modification of the content: adding or removing elements.</summary>
		UpdatedContent = 6
	}

	/// <summary>Describes implicit use kinds flags.</summary>
	[Flags]
	public enum ImplicitUseKindFlags
	{
		/// <summary>
		/// Equals 7, combining Access, Assign and InstantiatedWithFixedConstructorSignature.
		/// </summary>
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
		Access = 1,
		Assign = 2,
		InstantiatedWithFixedConstructorSignature = 4,
		/// <summary>
		/// Value 8 lies outside Default.
		/// </summary>
		InstantiatedNoFixedConstructorSignature = 8
	}

	/// <summary>Describes dependency on externally applied list of implicitly used elements.</summary>
	[Flags]
	public enum ImplicitUseTargetFlags
	{
		/// <summary>
		/// Shares the value 1 with Itself, so the two cannot be told apart at run time.
		/// </summary>
		Default = Itself,
		Itself = 1,
		Members = 2,
		/// <summary>
		/// Equals 3.
		/// </summary>
		WithMembers = Itself | Members
	}
}
