using System;

/// <summary>
/// Marks the entity types whose repository (the data file they load from) may be refreshed from Parse.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class IsUpdatedViaParseAttribute
	: Attribute
{
}
