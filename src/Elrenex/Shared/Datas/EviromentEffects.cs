/*
 * Serializable record of an effect type with its default and on flags.
 */
namespace Elrenex.Shared.Datas
{
    [System.Serializable]
    public struct EviromentEffects
    {
        public string effectType;
        public bool isDefault;
        public bool isOn;
    }
}
