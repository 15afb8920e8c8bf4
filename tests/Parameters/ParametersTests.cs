/*
 * Exercises the parameter library's version types. It checks that each range factory sets the
 * right criterion, that pre-release tags join with dots, and that both enumerators walk the tags
 * in order. It also checks that a tag knows whether it holds a string or a number, and that a
 * ValueType fills only the accessor matching its constructor.
 */
using System.Collections;
using Xunit;
using Criteria = Autodesk.Platform.Schema.Version.Criteria;
using ValueType = ForgeParametersCLR.ValueType;
using Version = ForgeParametersCLR.Version;

namespace Tests;

// Inside the namespace, so ForgeParametersCLR.OneOf wins over 010's global namespace OneOf.
using ForgeParametersCLR;

public class ParametersTests
{
    [Fact]
    public void RangeFactoriesKeepTheVersionAndSetTheirCriterion()
    {
        var tags = new Version.PreRelease().AddTag("rc");
        var range = Version.Range.GreaterThanOrEqualToMinor(2, 3, 4, tags);
        // The tuple compares all four fields at once, and the version parts are unsigned, hence
        // the u suffixes.
        Assert.Equal((2u, 3u, 4u, Criteria.GreaterThanOrEqualToMinor), (range.Major, range.Minor, range.Patch, range.Criterion));
        // Assert.Same requires the range to keep the very PreRelease instance passed to it.
        Assert.Same(tags, range.PreRelease);
        // The remaining factories accept null for the pre-release tags.
        Assert.Equal(Criteria.Exact, Version.Range.Exact(1, 0, 0, null).Criterion);
        Assert.Equal(Criteria.GreaterThanOrEqual, Version.Range.GreaterThanOrEqual(1, 0, 0, null).Criterion);
        Assert.Equal(Criteria.GreaterThanOrEqualToPatch, Version.Range.GreaterThanOrEqualToPatch(1, 0, 0, null).Criterion);
    }

    [Fact]
    public void PreReleaseJoinsItsTagsWithDots()
    {
        var tags = new Version.PreRelease();
        Assert.True(tags.Empty);
        Assert.Equal("", tags.ToString());
        // AddTag returns the same PreRelease, so calls chain, and a numeric tag prints as its
        // digits, giving alpha.1.
        tags.AddTag("alpha").AddTag(1u);
        Assert.False(tags.Empty);
        Assert.Equal("alpha.1", tags.ToString());
    }

    [Fact]
    public void PreReleaseEnumeratorsWalkTheTagsInOrder()
    {
        var tags = new Version.PreRelease().AddTag("beta").AddTag(2u);
        Assert.Equal(new[] { "beta", "2" }, ((IEnumerable<Version.Tag>)tags).Select(tag => tag.ToString()));
        // Both the generic and the non-generic enumerator are checked, because LINQ reaches each
        // through a different GetEnumerator.
        Assert.Equal(new[] { "beta", "2" }, ((IEnumerable)tags).Cast<Version.Tag>().Select(tag => tag.ToString()));

        using var walk = ((IEnumerable<Version.Tag>)tags).GetEnumerator();
        // Once the walk is exhausted, MoveNext must keep answering false, and Reset must bring the
        // enumerator back to the first tag.
        while (walk.MoveNext()) { }
        Assert.False(walk.MoveNext());
        walk.Reset();
        Assert.True(walk.MoveNext());
        Assert.Equal("beta", walk.Current.ToString());
    }

    [Fact]
    public void TagTellsAStringFromANumber()
    {
        var text = new Version.Tag("alpha");
        var number = new Version.Tag(7u);
        Assert.Equal(Version.TagType.String, text.Type);
        // Asking a string tag for its number throws rather than returning a default.
        Assert.Throws<InvalidCastException>(() => text.ToNumber());
        Assert.Equal(Version.TagType.Number, number.Type);
        Assert.Equal(7u, number.ToNumber());
    }

    [Fact]
    public void ValueTypeHoldsOnlyTheFormItIsMadeFrom()
    {
        var oneOf = new OneOf(new List<string> { "a:b-1.0.0", "a:c-1.0.0" });
        var anyOf = new AnyOf("a:base-1.0.0");
        var fromOneOf = new ValueType(oneOf);
        var fromAnyOf = new ValueType(anyOf);
        var fromId = new ValueType("a:length-1.0.0");
        // Every accessor other than the one matching the constructor returns null, and the tuple
        // checks all three at once.
        Assert.Equal((oneOf, null, null), (fromOneOf.getOneOf(), fromOneOf.getAnyOf(), fromOneOf.getValueTypeId()));
        Assert.Equal((null, anyOf, null), (fromAnyOf.getOneOf(), fromAnyOf.getAnyOf(), fromAnyOf.getValueTypeId()));
        Assert.Equal((null, null, "a:length-1.0.0"), (fromId.getOneOf(), fromId.getAnyOf(), fromId.getValueTypeId()));
    }
}
