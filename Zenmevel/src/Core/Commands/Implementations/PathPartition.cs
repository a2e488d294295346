/*
 * Immutable result of splitting paths into existing (Valid) and missing (Invalid) lists; both
 * lists are required, though a default struct value leaves them null.
 */
namespace Zenmevel.Core.Commands.Implementations
{
    using System;
    using System.Collections.Generic;

    internal readonly struct PathPartition
    {
        private readonly IReadOnlyList<string> valid;

        private readonly IReadOnlyList<string> invalid;

        /// <summary>
        /// Throws ArgumentNullException when either list is null; the lists are kept as given, not
        /// copied.
        /// </summary>
        public PathPartition(
            IReadOnlyList<string> paths,
            IReadOnlyList<string> skippedPaths)
        {
            this.valid = paths
                ?? throw new ArgumentNullException(nameof(paths));
            this.invalid = skippedPaths
                ?? throw new ArgumentNullException(nameof(skippedPaths));
        }

        public IReadOnlyList<string> Valid => this.valid;

        public IReadOnlyList<string> Invalid => this.invalid;
    }
}
