namespace Elrenex.Features.Client.XR.Input
{
    public partial class LocalController
    {
        /// <summary>
        /// The data for the next network poll, changed in place by Update and OnInput.
        /// </summary>
        private InputDataController _data;
    }
}
