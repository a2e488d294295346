namespace Zenmevel.Core.Commands.Implementations
{
    using System;
    using System.Collections.Generic;

    internal readonly struct PathPartition
    {
        private readonly IReadOnlyList<string> nfc;

        private readonly IReadOnlyList<string> nfd;

        public PathPartition(
            IReadOnlyList<string> paths,
            IReadOnlyList<string> skippedPaths)
        {
            this.nfc = paths
                ?? throw new ArgumentNullException(nameof(paths));
            this.nfd = skippedPaths
                ?? throw new ArgumentNullException(nameof(skippedPaths));
        }

        public IReadOnlyList<string> Valid => this.nfc;

        public IReadOnlyList<string> Invalid => this.nfd;
    }
}
