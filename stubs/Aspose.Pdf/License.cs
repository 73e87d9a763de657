// Stand-in for the licence of Aspose.Pdf, a paid library. SetLicense refuses every licence by
// throwing, as the library does with a licence that is not valid; no key is made.
using System;
using System.IO;

namespace Aspose.Pdf
{
    public partial class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("The licence is not valid.");
        }
    }
}
