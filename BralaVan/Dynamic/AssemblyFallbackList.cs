/*
 * Fills a caller-supplied dictionary that maps a bare base type or interface name, such as
 * "Shader" or "IInputDevice", to a list of ImplementingType entries, each holding a full type
 * name, an assembly name and a priority. FillExtraAssemblyTypeMap builds each group in a fresh
 * list through AddType, which derives the full type name from a project name and a relative path.
 * It then hands that list to AddTypeList under one key. AddTypeList either stores the list as that
 * key's value or merges its entries into the existing list, skipping name matches. The class keeps
 * no state; all results live in the passed dictionary.
 */
using System.Collections.Generic;
namespace BralaVan.Dynamic {
    public static class AssemblyFallbackList {
        /// <summary>
        /// Registers typeList under baseTypeName. For a new key the list object itself becomes the
        /// map's value, uncopied, with any entries repeated inside it kept as they are. For an
        /// existing key each incoming entry is compared with the current list and appended only
        /// when no entry there has the same TypeName and AssemblyName. Priority is not compared, so
        /// an incoming match with a different priority is dropped and the earlier entry's priority
        /// stays.
        /// </summary>
        private static void AddTypeList(Dictionary<string, List<ImplementingType>> implementingTypeMap, List<ImplementingType> typeList, string baseTypeName) {
            if (implementingTypeMap.ContainsKey(baseTypeName)) {
                List<ImplementingType> currentTypeList = implementingTypeMap[baseTypeName];
                // Matches are checked against currentTypeList, which grows as entries are
                // appended, so a name pair that appears twice in typeList is added only once on
                // this path.
                foreach (ImplementingType implementingType in typeList) {
                    bool alreadyContained = false;
                    foreach (ImplementingType alreadyType in currentTypeList) {
                        // Both names use string equality, which is ordinal and case-sensitive, so
                        // names differing only in case count as different entries.
                        if (implementingType.TypeName == alreadyType.TypeName &&
                            implementingType.AssemblyName == alreadyType.AssemblyName) {
                            alreadyContained = true;
                            break;
                        }
                    }
                    if (alreadyContained == false) {
                        // New entries go to the end, so entries already registered keep their
                        // positions and new ones follow in the order they were given.
                        currentTypeList.Add(implementingType);
                    }
                }
            } else implementingTypeMap.Add(baseTypeName, typeList);
        }

        /// <summary>
        /// Builds an entry whose full type name is the project, a dot and the relative path, and
        /// whose assembly name is the project itself. For example, project
        /// "Delta.ContentSystem.Graphics" with path "ShaderFeatures.FogShaderFeature" and priority
        /// 50 gives type name "Delta.ContentSystem.Graphics.ShaderFeatures.FogShaderFeature" in
        /// assembly "Delta.ContentSystem.Graphics". Entries whose type name does not start with
        /// their assembly name cannot be made this way and are built with the constructor directly.
        /// </summary>
        private static void AddType(List<ImplementingType> typeList, string project, string relativeTypePath, int priority) {
            typeList.Add(new ImplementingType(project + "." + relativeTypePath, project, priority));
        }

        /// <summary>
        /// Adds the fixed set of groups to implementingTypeMap, which must not be null and may
        /// already hold entries; groups for existing keys are merged rather than replaced. Every
        /// group follows the same steps: a new list, a run of AddType or constructor calls, then
        /// one AddTypeList call. Calling it a second time on the same map adds nothing, since every
        /// entry then finds a match by type and assembly name.
        /// </summary>
        public static void FillExtraAssemblyTypeMap(Dictionary<string, List<ImplementingType>> implementingTypeMap) {
            var list = new List<ImplementingType>();

            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.FresnelShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.FogShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.ColoredVerticesShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.NoTexturingShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.PostScreenHDRShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.AmbientDiffuseShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.SpecularDiffuseShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.DetailMappingShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.VertexCompressionShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.AlphaTestShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.GenerateShadowMapShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.UI2DShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.DynamicDirectionalLightingShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.BasicShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.WaterShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.UseSkinningShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.NormalMapShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.SpecularMapShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.UseShadowMapShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.SpecularShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.LightMapShaderFeature", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderFeatures.ParallaxMapShaderFeature", 50);

            // Keys are bare type names without a namespace, so every group registered under the
            // same name shares one list.
            AddTypeList(implementingTypeMap, list, "IShaderFeature");

            #region Graphics

            // A new list is needed before each group because AddTypeList may keep the passed list
            // object as the map's value; adding to the old list would also put these entries under
            // the previous key.
            list = new List<ImplementingType>();

            // A group may hold a single entry; it still goes through AddTypeList like any other
            // group.
            AddType(list, "Delta.Graphics.Xna", "XnaGeometry", 50);

            AddTypeList(implementingTypeMap, list, "Geometry");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Graphics.Xna", "XnaGraphic", 50);
			AddType(list, "Delta.Graphics.SlimDX9", "SlimDX9Graphic", 50);

            AddTypeList(implementingTypeMap, list, "Graphic");

            list = new List<ImplementingType>();

            // Priorities are stored per entry, not per key, so this group mixes 75 for the image
            // types with 50 for the render-to-texture types listed after them.
            AddType(list, "Delta.Graphics.OpenTK", "OpenTKImage", 75);
            AddType(list, "Delta.Graphics.SlimDX9", "SlimDX9Image", 75);
            AddType(list, "Delta.Graphics.Xna", "XnaImage", 75);
            AddType(list, "Delta.Graphics.OpenGLES11", "OpenGLES11Image", 75);
            AddType(list, "Delta.Graphics.OpenGLES20", "OpenGLES20Image", 75);
            AddType(list, "Delta.Graphics.OpenGLES20", "OpenGLES20RenderToTexture", 50);
            AddType(list, "Delta.Graphics.Xna", "XnaRenderToTexture", 50);
            AddType(list, "Delta.Graphics.OpenTK", "OpenTKRenderToTexture", 50);

            AddTypeList(implementingTypeMap, list, "Image");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Graphics.Xna", "XnaScreenshotCapturer", 50);
            AddType(list, "Delta.Graphics.OpenTK", "OpenTKScreenshotCapturer", 50);
            AddType(list, "Delta.Graphics.OpenGLES20", "OpenGLES20ScreenshotCapturer", 50);

            AddTypeList(implementingTypeMap, list, "ScreenshotCapturer");

            list = new List<ImplementingType>();

            // These are the same type and assembly names as the last three Image entries; each
            // AddType call makes a separate ImplementingType object, so the two keys do not share
            // instances.
            AddType(list, "Delta.Graphics.Xna", "XnaRenderToTexture", 50);
            AddType(list, "Delta.Graphics.OpenTK", "OpenTKRenderToTexture", 50);
            AddType(list, "Delta.Graphics.OpenGLES20", "OpenGLES20RenderToTexture", 50);

            AddTypeList(implementingTypeMap, list, "RenderToTexture");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Graphics.Xna", "XnaShader", 50);
            AddType(list, "Delta.Graphics.SlimDX9", "SlimDX9Shader", 50);
            AddType(list, "Delta.Graphics.OpenGLES11", "OpenGLES11Shader", 50);

            AddTypeList(implementingTypeMap, list, "Shader");

            #endregion

            #region InputSystem

            list = new List<ImplementingType>();

            // The 13 entries of this group are exactly the 2 + 3 + 3 + 3 + 2 entries of the
            // BaseTouch, BaseGamePad, BaseAccelerometer, BaseMouse and BaseKeyboard groups below;
            // adding a device to one of those groups does not add it here.
            AddType(list, "Delta.InputSystem.Xna", "XnaAccelerometer", 50);
            AddType(list, "Delta.InputSystem.Xna", "XnaMouse", 50);
            AddType(list, "Delta.InputSystem.Windows", "MultiMouse", 50);
            AddType(list, "Delta.InputSystem.Xna", "XnaKeyboard", 50);
            AddType(list, "Delta.InputSystem.Xna", "XnaTouch", 50);
            AddType(list, "Delta.InputSystem.Xna", "XnaGamePad", 50);
            AddType(list, "Delta.InputSystem.Windows", "WindowsAccelerometer", 50);
            AddType(list, "Delta.InputSystem.Windows", "WiimoteAccelerometer", 50);
            AddType(list, "Delta.InputSystem.Windows", "WindowsKeyboard", 50);
            AddType(list, "Delta.InputSystem.Windows", "WindowsTouch", 50);
            // This entry already holds a full type name, so it is added directly with the project
            // as its assembly.
            list.Add(new ImplementingType("Delta.InputSystem.MonoTouch.WindowsGamePad", "Delta.InputSystem.Windows", 50));
            AddType(list, "Delta.InputSystem.Windows", "WindowsMouse", 50);
            AddType(list, "Delta.InputSystem.Windows", "WiimoteGamePad", 50);

            AddTypeList(implementingTypeMap, list, "IInputDevice");

            list = new List<ImplementingType>();

            AddType(list, "Delta.InputSystem.Xna", "XnaTouch", 50);
            AddType(list, "Delta.InputSystem.Windows", "WindowsTouch", 50);

            AddTypeList(implementingTypeMap, list, "BaseTouch");

            list = new List<ImplementingType>();

            AddType(list, "Delta.InputSystem.Xna", "XnaGamePad", 50);
            // As in the IInputDevice group, this entry is built with the constructor because its
            // type name does not start with its assembly name, which AddType would force.
            list.Add(new ImplementingType("Delta.InputSystem.MonoTouch.WindowsGamePad", "Delta.InputSystem.Windows", 50));
            AddType(list, "Delta.InputSystem.Windows", "WiimoteGamePad", 50);

            AddTypeList(implementingTypeMap, list, "BaseGamePad");

            list = new List<ImplementingType>();

            AddType(list, "Delta.InputSystem.Xna", "XnaAccelerometer", 50);
            AddType(list, "Delta.InputSystem.Windows", "WindowsAccelerometer", 50);
            AddType(list, "Delta.InputSystem.Windows", "WiimoteAccelerometer", 50);

            AddTypeList(implementingTypeMap, list, "BaseAccelerometer");

            list = new List<ImplementingType>();

            AddType(list, "Delta.InputSystem.Xna", "XnaMouse", 50);
            AddType(list, "Delta.InputSystem.Windows", "MultiMouse", 50);
            AddType(list, "Delta.InputSystem.Windows", "WindowsMouse", 50);

            AddTypeList(implementingTypeMap, list, "BaseMouse");

            list = new List<ImplementingType>();

            AddType(list, "Delta.InputSystem.Xna", "XnaKeyboard", 50);
            AddType(list, "Delta.InputSystem.Windows", "WindowsKeyboard", 50);

            AddTypeList(implementingTypeMap, list, "BaseKeyboard");

            #endregion

            #region Content

            // Deduplication in AddTypeList only looks within one key's list, so the five image
            // entries here are kept even though the same names are registered under Image.
            list = new List<ImplementingType>();

            AddType(list, "Delta.Graphics.OpenGLES11", "OpenGLES11Image", 75);
            AddType(list, "Delta.Graphics.SlimDX9", "SlimDX9Image", 75);
            AddType(list, "Delta.Graphics.OpenTK", "OpenTKImage", 75);
            AddType(list, "Delta.Graphics.OpenGLES20", "OpenGLES20Image", 75);
            AddType(list, "Delta.Graphics.Xna", "XnaImage", 75);
            AddType(list, "Delta.Multimedia.OpenTK", "OpenTKMusic", 50);
            AddType(list, "Delta.Multimedia.OpenTK", "OpenTKSound", 50);
            AddType(list, "Delta.Multimedia.Xna", "XnaMusic", 50);
            AddType(list, "Delta.Multimedia.Xna", "XnaVideo", 50);
            AddType(list, "Delta.Scenes.UserInterfaces", "UIScene", 50);
            AddType(list, "Delta.Scenes.UserInterfaces", "UITheme", 50);
            AddType(list, "Delta.Multimedia.Xna", "XnaSound", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "LevelData", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderData", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "MeshData", 50);
            AddType(list, "Delta.Graphics.OpenGLES20", "OpenGLES20RenderToTexture", 50);
            AddType(list, "Delta.ContentSystem", "Xml.XmlContent", 50);
            AddType(list, "Delta.Graphics.Xna", "XnaRenderToTexture", 50);
            AddType(list, "Delta.Graphics.OpenTK", "OpenTKRenderToTexture", 50);

            AddTypeList(implementingTypeMap, list, "Content");

            list = new List<ImplementingType>();

            AddType(list, "Delta.ContentSystem.Client", "ClientContentManager", 50);

            AddTypeList(implementingTypeMap, list, "ContentManager");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Scenes.UserInterfaces", "UIScene", 50);
            AddType(list, "Delta.Scenes.UserInterfaces", "UITheme", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "LevelData", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "MeshData", 50);
            AddType(list, "Delta.ContentSystem.Graphics", "ShaderData", 50);

            AddTypeList(implementingTypeMap, list, "BinaryContent");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Multimedia.Xna", "XnaSound", 50);
            AddType(list, "Delta.Multimedia.Xna", "XnaVideo", 50);
            AddType(list, "Delta.Multimedia.Xna", "XnaMusic", 50);
            AddType(list, "Delta.Multimedia.OpenTK", "OpenTKSound", 50);
            AddType(list, "Delta.Multimedia.OpenTK", "OpenTKMusic", 50);

            AddTypeList(implementingTypeMap, list, "MediaContent");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Multimedia.Xna", "XnaVideo", 50);

            AddTypeList(implementingTypeMap, list, "Video");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Multimedia.Xna", "XnaChannel", 50);
            AddType(list, "Delta.Multimedia.BaseOpenAL", "BaseOpenALChannel", 50);

            AddTypeList(implementingTypeMap, list, "SoundChannel");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Multimedia.Xna", "XnaSound", 50);
            AddType(list, "Delta.Multimedia.OpenTK", "OpenTKSound", 50);

            AddTypeList(implementingTypeMap, list, "Sound");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Multimedia.Xna", "XnaMusic", 50);
            AddType(list, "Delta.Multimedia.OpenTK", "OpenTKMusic", 50);

            AddTypeList(implementingTypeMap, list, "Music");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Multimedia.OpenTK", "OpenTKSound", 50);

            AddTypeList(implementingTypeMap, list, "BaseOpenALSound");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Multimedia.OpenTK", "OpenTKBinding", 50);

            AddTypeList(implementingTypeMap, list, "BaseOpenALBinding");

            list = new List<ImplementingType>();

            // MaterialManager is added twice in this group, here and further down. On a map with
            // no DynamicModule key the list is stored as given, so both entries stay; on a map
            // that already has the key, the second is dropped as a match of the first.
            AddType(list, "Delta.Rendering.Cameras", "PathCamera", 50);
            AddType(list, "Delta.Rendering.Cameras", "GameCamera", 50);
            AddType(list, "Delta.Rendering.Cameras", "LookAtCamera", 50);
            AddType(list, "Delta.Rendering", "MaterialManager", 50);
            AddType(list, "Delta.Rendering.Cameras", "IsoPerspectiveCamera", 50);
            AddType(list, "Delta.Scenes", "SceneManager", 50);
            AddType(list, "Delta.Scenes.Profiling", "Profiler", 50);
            AddType(list, "Delta.Rendering.Effects", "EffectManager", 50);
            AddType(list, "Delta.Rendering.Cameras", "FreeCamera", 50);
            AddType(list, "Delta.Rendering.Cameras", "IsometricCamera", 50);
            AddType(list, "Delta.ContentSystem.Client", "ClientContentManager", 50);
            AddType(list, "Delta.Multimedia", "Media", 50);
            AddType(list, "Delta.Graphics.Xna", "XnaGraphic", 50);
            AddType(list, "Delta.InputSystem", "Input", 50);
            AddType(list, "Delta.Graphics.SlimDX9", "SlimDX9Graphic", 50);
            AddType(list, "Delta.PhysicsEngine.Jitter", "JitterPhysicsManager", 50);
            AddType(list, "Delta.Rendering", "MaterialManager", 50);
            // Project "BralaVan" gives type name "BralaVan.Time" with assembly "BralaVan".
            AddType(list, "BralaVan", "Time", 50);
            AddType(list, "Delta.PhysicsEngine.JigLib", "JigLibPhysicsManager", 50);
            // Application is registered with priority 10 here and under its own key below, while
            // the other entries of this group use 50.
            AddType(list, "BralaVan", "Application", 10);

            AddTypeList(implementingTypeMap, list, "DynamicModule");

            list = new List<ImplementingType>();

            AddType(list, "BralaVan", "Application", 10);

            AddTypeList(implementingTypeMap, list, "Application");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Scenes.Profiling", "Profiler", 50);

            AddTypeList(implementingTypeMap, list, "IProfiler");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Platforms.Windows", "Window", 10);

            AddTypeList(implementingTypeMap, list, "IWindow");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Graphics.Xna", "XnaGraphic", 50);
            AddType(list, "Delta.Graphics.SlimDX9", "SlimDX9Graphic", 50);

            AddTypeList(implementingTypeMap, list, "IGraphic");

            #endregion

            #region PhysicsEngine

            list = new List<ImplementingType>();

            AddType(list, "Delta.PhysicsEngine.Jitter", "JitterPhysicsManager", 50);
            AddType(list, "Delta.PhysicsEngine.JigLib", "JigLibPhysicsManager", 50);

            AddTypeList(implementingTypeMap, list, "PhysicsManager");

            list = new List<ImplementingType>();

            AddType(list, "Delta.PhysicsEngine.Jitter", "JitterBody", 50);
            AddType(list, "Delta.PhysicsEngine.JigLib", "JigLibBody", 50);

            AddTypeList(implementingTypeMap, list, "PhysicsBody");

            #endregion

            // Regions have no effect on the result; only the order of AddTypeList calls matters,
            // and only for keys used more than once.
            list = new List<ImplementingType>();

            AddType(list, "Delta.Rendering", "MaterialManager", 50);

            AddTypeList(implementingTypeMap, list, "MaterialManager");

            #region Rendering

            list = new List<ImplementingType>();

            AddType(list, "Delta.Rendering.Cameras", "GameCamera", 50);
            AddType(list, "Delta.Rendering.Cameras", "FreeCamera", 50);
            AddType(list, "Delta.Rendering.Cameras", "IsometricCamera", 50);
            AddType(list, "Delta.Rendering.Cameras", "IsoPerspectiveCamera", 50);
            AddType(list, "Delta.Rendering.Cameras", "LookAtCamera", 50);
            AddType(list, "Delta.Rendering.Cameras", "PathCamera", 50);

            AddTypeList(implementingTypeMap, list, "BaseCamera");

            list = new List<ImplementingType>();

            // A relative path may carry its own namespace segment: this gives
            // "Delta.Rendering.Effects.Modifiers.RotationModifier", whose ShortName is still
            // "RotationModifier".
            AddType(list, "Delta.Rendering.Effects", "Modifiers.RotationModifier", 50);
            AddType(list, "Delta.Rendering.Effects", "Modifiers.FadeModifier", 50);
            AddType(list, "Delta.Rendering.Effects", "Modifiers.SizeModifier", 50);
            AddType(list, "Delta.Rendering.Effects", "Modifiers.PositionModifier", 50);

            AddTypeList(implementingTypeMap, list, "BaseModifier");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Rendering.Effects", "LensFlareEffect", 50);
            AddType(list, "Delta.Rendering.Effects", "ParticleEffect", 50);

            AddTypeList(implementingTypeMap, list, "Effect");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Scenes.UserInterfaces", "UIScene", 50);

            AddTypeList(implementingTypeMap, list, "Scene");

            list = new List<ImplementingType>();

            AddType(list, "Delta.Scenes.UserInterfaces", "Controls.TODODropdownBox", 50);
            AddType(list, "Delta.Scenes.UserInterfaces", "Controls.TODOTextBox", 50);
            AddType(list, "Delta.Scenes.UserInterfaces", "Controls.Panel", 50);
            AddType(list, "Delta.Scenes.UserInterfaces", "Controls.Slider", 50);
            AddType(list, "Delta.Scenes.UserInterfaces", "Controls.TODORadioButton", 50);
            AddType(list, "Delta.Scenes.UserInterfaces", "Controls.Image", 50);
            AddType(list, "Delta.Scenes.UserInterfaces", "Controls.Label", 50);
            AddType(list, "Delta.Scenes.UserInterfaces", "Controls.Checkbox", 50);
            AddType(list, "Delta.Scenes.UserInterfaces", "Controls.Button", 50);

            AddTypeList(implementingTypeMap, list, "BaseControl");

            #endregion

            #region Shaders

            list = new List<ImplementingType>();

            // Relative paths here have several segments; "DirectX.DirectX9.DirectX9Shader" becomes
            // "Delta.ContentSystem.Server.ShaderGeneration.DirectX.DirectX9.DirectX9Shader".
            AddType(list, "Delta.ContentSystem.Server.ShaderGeneration", "DirectX.DirecX10.DirectX10Shader", 50);
            AddType(list, "Delta.ContentSystem.Server.ShaderGeneration", "OpenGL.OpenGLES.OpenGLESShader", 50);
            AddType(list, "Delta.ContentSystem.Server.ShaderGeneration", "DirectX.DirectX9.DirectX9Shader", 50);
            AddType(list, "Delta.ContentSystem.Server.ShaderGeneration", "DirectX.DirectXShader", 50);
            AddType(list, "Delta.ContentSystem.Server.ShaderGeneration", "DirectX.DirectX11.DirectX11Shader", 50);
            AddType(list, "Delta.ContentSystem.Server.ShaderGeneration", "OpenGL.OpenGLShader", 50);

            // "Shader" was already registered in the Graphics region, so this call merges. On a
            // map that held no Shader key before, the list built there for XnaShader,
            // SlimDX9Shader and OpenGLES11Shader gets these six appended, giving nine entries in
            // that order. That earlier list object is changed in place, while the list built here
            // is not stored.
            AddTypeList(implementingTypeMap, list, "Shader");

            list = new List<ImplementingType>();

            // These entries already hold full type names, so they are added directly with the
            // project as their assembly.
            list.Add(new ImplementingType("Delta.Graphics.Vertices.Textured2DVertex", "Delta.Rendering.VertexFormats", 50));
            list.Add(new ImplementingType("Delta.Graphics.Vertices.TangentVertex", "Delta.Rendering.VertexFormats", 50));
            list.Add(new ImplementingType("Delta.Graphics.Vertices.TexturedColoredVertex", "Delta.Rendering.VertexFormats", 50));
            list.Add(new ImplementingType("Delta.Graphics.Vertices.SkinnedVertex", "Delta.Rendering.VertexFormats", 50));
            list.Add(new ImplementingType("Delta.Graphics.Vertices.Textured3DVertex", "Delta.Rendering.VertexFormats", 50));
            list.Add(new ImplementingType("Delta.Graphics.Vertices.LightmapVertex", "Delta.Rendering.VertexFormats", 50));
            list.Add(new ImplementingType("Delta.Graphics.Vertices.ColoredVertex", "Delta.Rendering.VertexFormats", 50));

            // All seven vertex entries name assembly "Delta.Rendering.VertexFormats", while their
            // type names start with a different namespace.
            AddTypeList(implementingTypeMap, list, "IVertex");

            #endregion
        }
    }
}
