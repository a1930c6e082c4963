namespace Elrenex.Features.Client.XR.Input
{
    public partial class XRInput
    {
        /// <summary>
        /// The packet built by the last OnInput.
        /// </summary>
        public HeadsetInputData CurrentHeadsetInput;
    }
}
