/*
 * Checks the static action type repository. Every ActionType except Unknown has exactly one
 * definition, ids are unique, and each rule template takes the texts of its elements. Types that
 * need a preset have parameter types that can be created by reflection, and their own element
 * kinds. Radar pairs a plain element with a toggle.
 */
using System;
using System.Linq;
using Telvonex.OptimizerCommon.Actions;
using Xunit;

namespace Telvonex.Tests.Library
{
    /// <summary>
    /// The action types the event server offers as rule actions and item nodes.
    /// </summary>
    public class ActionTypeDefinitionRepositoryTests
    {
        [Fact]
        public void EveryActionTypeIsOfferedOnceWithARuleTextForItsElements()
        {
            // Unknown is left out because it has no definition, as the last assertion shows.
            var types = Enum.GetValues(typeof(ActionType)).Cast<ActionType>().Where(t => t != ActionType.Unknown);

            foreach (ActionType type in types)
            {
                ActionTypeDefinition definition = ActionTypeDefinitionRepository.GetDefinition(type);

                Assert.NotNull(definition);
                // Exactly one definition per type, so GetDefinition cannot pick between
                // duplicates.
                Assert.Equal(1, ActionTypeDefinitionRepository.List.Count(d => d.Type == type));
                // The event server fills {0} and {1} with the elements' texts.
                string text = string.Format(definition.ActionTemplate, "<a>", "<b>");
                Assert.Contains("<a>", text);
                // The second placeholder must appear exactly when there is a second element; a
                // template with only {0} formats to text without "<b>".
                Assert.Equal(definition.ActionElement2 != null, text.Contains("<b>"));
            }

            // Ids are unique across the whole list.
            Assert.Equal(ActionTypeDefinitionRepository.List.Count, ActionTypeDefinitionRepository.List.Select(d => d.Id).Distinct().Count());
            Assert.Null(ActionTypeDefinitionRepository.GetDefinition(ActionType.Unknown));
        }

        [Fact]
        public void PresetTypesHaveTheirOwnItemKindAndAParameterTheFormCanCreate()
        {
            var presetTypes = ActionTypeDefinitionRepository.List.Where(d => d.RequiresPreset).ToList();

            // Sorted, so the comparison does not depend on the order of the list.
            Assert.Equal(new[] { ActionType.OnScreenControl, ActionType.PlayAudioClip, ActionType.StrobeSiren },
                presetTypes.Select(d => d.Type).OrderBy(t => t).ToArray());
            Assert.All(presetTypes, d =>
            {
                // The type needs a public parameterless constructor, or Activator throws.
                Assert.IsAssignableFrom<IParameter>(Activator.CreateInstance(d.ParameterType));
                // For preset types the custom element is the same object as the first element, and
                // it is not a toggle.
                Assert.Same(d.ActionElement, d.CustomActionElement);
                Assert.IsNotType<ToggleActionElement>(d.CustomActionElement);
            });
            // Distinct kinds give each preset type its own item kind.
            Assert.Equal(presetTypes.Count, presetTypes.Select(d => d.CustomActionElement.Kind).Distinct().Count());
        }

        [Fact]
        public void RadarPicksCamerasAndTheOnOffPair()
        {
            ActionTypeDefinition radar = ActionTypeDefinitionRepository.GetDefinition(ActionType.Radar);

            Assert.False(radar.RequiresPreset);
            Assert.IsNotType<ToggleActionElement>(radar.ActionElement);
            Assert.IsType<ToggleActionElement>(radar.ActionElement2);
            // For radar, the custom element is the second one, the toggle, not the first.
            Assert.Same(radar.ActionElement2, radar.CustomActionElement);
            Assert.Equal(ToggleActionElement.ToggleKind, radar.CustomActionElement.Kind);
        }
    }
}
