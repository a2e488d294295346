/*
 * Converts a SearchQuery to and from the byte buffer used to cross the uniffi FFI boundary. Read
 * decodes the fields one after another from the stream and passes them in that order to the
 * SearchQuery constructor. Write emits the same nineteen fields in the same sequence. SizeOf adds
 * up the encoded size of each field. All three methods, and the layout on the other side of the
 * boundary, must agree field for field, because nothing in the encoding marks which field is
 * which.
 */
using System.Runtime.CompilerServices;
#pragma warning disable 219, 1591

namespace uniffi.zenmevel_engine {
    internal class SearchQueryConverter : FfiConverterRustBuffer<SearchQuery> {
        /// <summary>
        /// Shared instance for callers. The class has no state of its own, so one object can serve
        /// every call.
        /// </summary>
        public static SearchQueryConverter Instance = new SearchQueryConverter();

        public SearchQueryConverter() {
        }

        /// <summary>
        /// Fields are consumed in stream order and passed by position. Swapping two entries of the
        /// same type still compiles but corrupts the result: reversing the two booleans after the
        /// attribute filters would exchange IncludeFiles and IncludeFolders.
        /// </summary>
        public override SearchQuery Read(FfiBuffer stream) {
            return new SearchQuery(
            NullableStringConverter.Instance.Read(stream),
            ListConverters.PathFilters.Read(stream),
            StringMatcherTypeConverter.Instance.Read(stream),
            NullableUInt64Converter.Instance.Read(stream),
            ListConverters.Strings.Read(stream),
            ListConverters.AttributeFilters.Read(stream),
            BooleanConverter.Instance.Read(stream),
            BooleanConverter.Instance.Read(stream),
            NullableUInt64Converter.Instance.Read(stream),
            NullableUInt64Converter.Instance.Read(stream),
            ListConverters.Strings.Read(stream),
            ListConverters.Strings.Read(stream),
            NullableUInt64Converter.Instance.Read(stream),
            NullableUInt64Converter.Instance.Read(stream),
            BooleanConverter.Instance.Read(stream),
            SortByConverter.Instance.Read(stream),
            BooleanConverter.Instance.Read(stream),
            BooleanConverter.Instance.Read(stream),
            NullableFacetFilterConverter.Instance.Read(stream)
            );
        }

        /// <summary>
        /// The total is the sum of each field's encoded size, so it must count exactly what Write
        /// emits. A field added to Write but not here gives a wrong size.
        /// </summary>
        public override int SizeOf(SearchQuery value) {
            return
                NullableStringConverter.Instance.SizeOf(value.RequestId) +
                ListConverters.PathFilters.SizeOf(value.QueryTokens) +
                StringMatcherTypeConverter.Instance.SizeOf(value.MatcherType) +
                NullableUInt64Converter.Instance.SizeOf(value.maxResults) +
                ListConverters.Strings.SizeOf(value.PriorFolders) +
                ListConverters.AttributeFilters.SizeOf(value.FolderMatchers) +
                BooleanConverter.Instance.SizeOf(value.IncludeFiles) +
                BooleanConverter.Instance.SizeOf(value.IncludeFolders) +
                NullableUInt64Converter.Instance.SizeOf(value.MinSize) +
                NullableUInt64Converter.Instance.SizeOf(value.MaxSize) +
                ListConverters.Strings.SizeOf(value.fileExtensions) +
                ListConverters.Strings.SizeOf(value.excludeExtensions) +
                NullableUInt64Converter.Instance.SizeOf(value.ModifiedAfter) +
                NullableUInt64Converter.Instance.SizeOf(value.ModifiedBefore) +
                BooleanConverter.Instance.SizeOf(value.OnlyMatchBaseName) +
                SortByConverter.Instance.SizeOf(value.SortBy) +
                BooleanConverter.Instance.SizeOf(value.SortDescending) +
                BooleanConverter.Instance.SizeOf(value.FullPathSearch) +
                NullableFacetFilterConverter.Instance.SizeOf(value.FacetFilter);
        }

        /// <summary>
        /// Write order matches Read argument for argument. MinSize and MaxSize sit at positions
        /// nine and ten, and ModifiedAfter and ModifiedBefore at thirteen and fourteen, so each
        /// pair must stay adjacent and in this order.
        /// </summary>
        public override void Write(SearchQuery value, FfiBuffer stream) {
            NullableStringConverter.Instance.Write(value.RequestId, stream);
            ListConverters.PathFilters.Write(value.QueryTokens, stream);
            StringMatcherTypeConverter.Instance.Write(value.MatcherType, stream);
            NullableUInt64Converter.Instance.Write(value.maxResults, stream);
            ListConverters.Strings.Write(value.PriorFolders, stream);
            ListConverters.AttributeFilters.Write(value.FolderMatchers, stream);
            BooleanConverter.Instance.Write(value.IncludeFiles, stream);
            BooleanConverter.Instance.Write(value.IncludeFolders, stream);
            NullableUInt64Converter.Instance.Write(value.MinSize, stream);
            NullableUInt64Converter.Instance.Write(value.MaxSize, stream);
            ListConverters.Strings.Write(value.fileExtensions, stream);
            ListConverters.Strings.Write(value.excludeExtensions, stream);
            NullableUInt64Converter.Instance.Write(value.ModifiedAfter, stream);
            NullableUInt64Converter.Instance.Write(value.ModifiedBefore, stream);
            BooleanConverter.Instance.Write(value.OnlyMatchBaseName, stream);
            SortByConverter.Instance.Write(value.SortBy, stream);
            BooleanConverter.Instance.Write(value.SortDescending, stream);
            BooleanConverter.Instance.Write(value.FullPathSearch, stream);
            // This is the last field, read as the nineteenth constructor argument. A new field
            // needs a matching entry in Read, SizeOf and here at the same position.
            NullableFacetFilterConverter.Instance.Write(value.FacetFilter, stream);
        }
    }
}
