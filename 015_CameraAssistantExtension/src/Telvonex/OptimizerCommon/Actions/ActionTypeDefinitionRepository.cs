/*
 * Builds a fixed list of seven action type definitions once, when the class is first used, and
 * looks one up by its ActionType. The three preset-based types each get their own
 * CustomActionElement kind and a parameter class, so RequiresPreset is true for them. Radar pairs
 * the shared camera element with an on/off element for its second placeholder. NDS call, CamDry
 * and Autofocus take only cameras and no parameter type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.RuleAction;

namespace Telvonex.OptimizerCommon.Actions
{
    /// <summary>
    /// The action types the event server offers. The ids are stored in the VMS rules, so they
    /// never change.
    /// </summary>
    public static class ActionTypeDefinitionRepository
    {
        /// <summary>
        /// Shared by the four types whose rule picks cameras. Static initializers run in textual
        /// order, so this field must stay above List, or List would be built with a null element.
        /// </summary>
        private static readonly ActionElement CameraElement = new ActionElement
        {
            Kind = Kind.Camera,
            DefaultText = "camera",
            DefaultTextMultiple = "cameras"
        };

        /// <summary>
        /// GetDefinition returns the first entry with a given Type, so a second entry of the same
        /// ActionType would never be found.
        /// </summary>
        public static IReadOnlyList<ActionTypeDefinition> List { get; } = new List<ActionTypeDefinition>
        {
            new ActionTypeDefinition(new Guid("dff9abb9-6d8b-4a37-ac92-e146850704cc"), ActionType.OnScreenControl,
                "On-screen control", "Runs an on-screen control feature on the cameras of the preset.",
                "Run on-screen control preset {0}",
                new CustomActionElement(new Guid("5e3ecffb-1bd1-4bb1-83d6-7624b390c4d6"), "On-screen control preset", "On-screen control presets"),
                parameterType: typeof(OscParameter)),
            new ActionTypeDefinition(new Guid("e566aa32-e3fd-4468-986c-dd06d4973926"), ActionType.PlayAudioClip,
                "Audio clip", "Plays an audio clip on the speakers or audio target of the preset.",
                "Play audio clip preset {0}",
                new CustomActionElement(new Guid("d801447b-3bf2-4693-9660-889bec6fa3c1"), "Audio clip preset", "Audio clip presets"),
                parameterType: typeof(PlayAudioClipParameter)),
            new ActionTypeDefinition(new Guid("44bc4bd2-1a53-45af-b074-63f991912514"), ActionType.StrobeSiren,
                "Strobe and siren", "Starts or stops a siren and light profile on the devices of the preset.",
                "Run siren preset {0}",
                new CustomActionElement(new Guid("b32939ef-d4ef-4796-951c-f81b5b8ed63c"), "Siren preset", "Siren presets"),
                parameterType: typeof(SirenParameter)),
            new ActionTypeDefinition(new Guid("390fb0bb-8f7a-44f8-a366-d1aed25faf71"), ActionType.Radar,
                "Radar", "Turns the radar of the cameras on or off.",
                "Turn radar on {0} {1}", CameraElement, new ToggleActionElement()),
            new ActionTypeDefinition(new Guid("11eabc01-e11e-479d-a5a5-f1e17059d35d"), ActionType.NdsCall,
                "NDS call", "Starts an NDS call on the cameras.",
                "Start NDS call on {0}", CameraElement),
            new ActionTypeDefinition(new Guid("b6ce2e5f-c36a-4716-bb8b-184d2feb6d26"), ActionType.CamDry,
                "CamDry", "Runs CamDry on the cameras.",
                "Run CamDry on {0}", CameraElement),
            new ActionTypeDefinition(new Guid("bb871726-6bce-4129-810b-7ba4dbf5224a"), ActionType.AutoFocus,
                "Autofocus", "Runs autofocus on the cameras.",
                "Run autofocus on {0}", CameraElement),
        };

        /// <summary>
        /// The definition of the type, or null when there is none (Unknown).
        /// </summary>
        public static ActionTypeDefinition GetDefinition(ActionType type)
        {
            // Searches the seven entries in order. For example, ActionType.Radar returns the
            // fourth definition, with CameraElement as {0} and the toggle element as {1}.
            return List.FirstOrDefault(d => d.Type == type);
        }
    }
}
