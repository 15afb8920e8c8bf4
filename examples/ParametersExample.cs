namespace Examples
{
    // Inside the namespace, so ForgeParametersCLR.OneOf wins over 010's global namespace OneOf.
    using ForgeParametersCLR;
    using ValueType = ForgeParametersCLR.ValueType;
    using Version = ForgeParametersCLR.Version;

    /// <summary>
    /// Builds a version range with pre-release tags and a value type of each form, and prints them.
    /// </summary>
    public static class ParametersExample
    {
        public static void Run()
        {
            var tags = new Version.PreRelease().AddTag("alpha").AddTag(1u);
            var range = Version.Range.GreaterThanOrEqualToMinor(2, 1, 0, tags);
            Console.WriteLine($"range: {range.Major}.{range.Minor}.{range.Patch}-{range.PreRelease} ({range.Criterion})");
            foreach (var tag in (IEnumerable<Version.Tag>)range.PreRelease)
            {
                Console.WriteLine($"  tag {tag} ({tag.Type})");
            }

            var oneOf = new ValueType(new OneOf(new List<string> { "example:length-1.0.0", "example:angle-1.0.0" }));
            var anyOf = new ValueType(new AnyOf("example:quantity-1.0.0"));
            var byId = new ValueType("example:text-1.0.0");
            Console.WriteLine($"value type one of: {string.Join(", ", oneOf.getOneOf().getTypeIds())}");
            Console.WriteLine($"value type any of: {anyOf.getAnyOf().getBaseTypeId()}");
            Console.WriteLine($"value type id: {byId.getValueTypeId()}");
        }
    }
}
