// DataEffectConfig imports this namespace; the stage-light enums themselves live in
// Elrenex.Features.Client.StageLight.
namespace _App.Features.CLIENT.STAGE_LIGHT.StageLight.Scritps.StageLightEnum
{
}
