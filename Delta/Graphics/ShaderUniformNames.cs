namespace Delta.Graphics
{
	/// <summary>
	/// The uniforms a shader may have; each member's name is the name of the uniform in the
	/// shader code (the shader features hand their parameters to the uniforms of the same name).
	/// </summary>
	public enum ShaderUniformNames
	{
		/// <summary>
		/// mat4: object position to screen (clip) position.
		/// </summary>
		WorldViewProjection,
		/// <summary>
		/// mat4: object position to world position.
		/// </summary>
		World,
		/// <summary>
		/// mat4 array: the bone matrices of a skinned mesh.
		/// </summary>
		BoneMatrices,
		/// <summary>
		/// sampler2D uniforms (the features give image content names).
		/// </summary>
		DiffuseMap,
		DetailMap,
		LightMap,
		NormalMap,
		EmissiveMap,
		/// <summary>
		/// sampler2D: the depth of a render target, for shadows.
		/// </summary>
		ShadowMap,
		/// <summary>
		/// vec4 colours.
		/// </summary>
		AmbientColor,
		DiffuseColor,
		FogColor,
		/// <summary>
		/// vec3.
		/// </summary>
		DirectionalLightDirection,
		/// <summary>
		/// floats.
		/// </summary>
		FogStart,
		FogEnd,
		MinimumFogValue,
		MaximumFogValue,
		FresnelPower,
		FresnelFactor,
		ParallaxAmount,
	}
}
