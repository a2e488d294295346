using System.Runtime.CompilerServices;
#pragma warning disable 219, 1591

namespace uniffi.zenmevel_engine {
    internal class SearchQueryConverter : FfiConverterRustBuffer<SearchQuery2> {
        public static SearchQueryConverter Instance = new SearchQueryConverter();

        public SearchQueryConverter() {
        }

        public override SearchQuery2 Read(FfiBuffer stream) {
            return new SearchQuery2(
            NullableStringConverter.Instance.Read(stream),
            IndexClassConverter.Instance.Read(stream),
            StringMatcherTypeConverter.Instance.Read(stream),
            NullableUInt64Converter.Instance.Read(stream),
            StringListConverter.Instance.Read(stream),
            SortOrderConverter.Instance.Read(stream),
            BooleanConverter.Instance.Read(stream),
            BooleanConverter.Instance.Read(stream),
            NullableUInt64Converter.Instance.Read(stream),
            NullableUInt64Converter.Instance.Read(stream),
            StringListConverter.Instance.Read(stream),
            StringListConverter.Instance.Read(stream),
            NullableUInt64Converter.Instance.Read(stream),
            NullableUInt64Converter.Instance.Read(stream),
            BooleanConverter.Instance.Read(stream),
            SortByConverter.Instance.Read(stream),
            BooleanConverter.Instance.Read(stream),
            BooleanConverter.Instance.Read(stream),
            NullableObjectConverter.Instance.Read(stream)
            );
        }

        public override int SizeOf(SearchQuery2 value) {
            return
                NullableStringConverter.Instance.SizeOf(value.pattern) +
                IndexClassConverter.Instance.SizeOf(value.indexClass) +
                StringMatcherTypeConverter.Instance.SizeOf(value.matcherType) +
                NullableUInt64Converter.Instance.SizeOf(value.maxResults) +
                StringListConverter.Instance.SizeOf(value.drives) +
                SortOrderConverter.Instance.SizeOf(value.sortOrder) +
                BooleanConverter.Instance.SizeOf(value.includeFiles) +
                BooleanConverter.Instance.SizeOf(value.includeFolders) +
                NullableUInt64Converter.Instance.SizeOf(value.minSizeKb) +
                NullableUInt64Converter.Instance.SizeOf(value.maxSizeKb) +
                StringListConverter.Instance.SizeOf(value.fileExtensions) +
                StringListConverter.Instance.SizeOf(value.excludeExtensions) +
                NullableUInt64Converter.Instance.SizeOf(value.modifiedAfter) +
                NullableUInt64Converter.Instance.SizeOf(value.modifiedBefore) +
                BooleanConverter.Instance.SizeOf(value.acrossVolumes) +
                SortByConverter.Instance.SizeOf(value.sortBy) +
                BooleanConverter.Instance.SizeOf(value.sortDescending) +
                BooleanConverter.Instance.SizeOf(value.fullPathSearch) +
                NullableObjectConverter.Instance.SizeOf(value.filter);
        }

        public override void Write(SearchQuery2 value, FfiBuffer stream) {
            NullableStringConverter.Instance.Write(value.pattern, stream);
            IndexClassConverter.Instance.Write(value.indexClass, stream);
            StringMatcherTypeConverter.Instance.Write(value.matcherType, stream);
            NullableUInt64Converter.Instance.Write(value.maxResults, stream);
            StringListConverter.Instance.Write(value.drives, stream);
            SortOrderConverter.Instance.Write(value.sortOrder, stream);
            BooleanConverter.Instance.Write(value.includeFiles, stream);
            BooleanConverter.Instance.Write(value.includeFolders, stream);
            NullableUInt64Converter.Instance.Write(value.minSizeKb, stream);
            NullableUInt64Converter.Instance.Write(value.maxSizeKb, stream);
            StringListConverter.Instance.Write(value.fileExtensions, stream);
            StringListConverter.Instance.Write(value.excludeExtensions, stream);
            NullableUInt64Converter.Instance.Write(value.modifiedAfter, stream);
            NullableUInt64Converter.Instance.Write(value.modifiedBefore, stream);
            BooleanConverter.Instance.Write(value.acrossVolumes, stream);
            SortByConverter.Instance.Write(value.sortBy, stream);
            BooleanConverter.Instance.Write(value.sortDescending, stream);
            BooleanConverter.Instance.Write(value.fullPathSearch, stream);
            NullableObjectConverter.Instance.Write(value.filter, stream);
        }
    }
}
