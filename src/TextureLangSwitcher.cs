/*
 * Swaps a renderer's main texture to match the UI language by loading Resources textures named
 * after this object plus a language suffix. DoInitAwake builds the path prefix once.
 * OnChangeLangUI loads the texture for the new language, falling back to "uni" and then to the
 * default language. It also fills the shader's alpha-texture slot when the material has one.
 */
using UnityEngine;

/// <summary>
/// 이 컴포넌트가 붙은 게임오브젝트와 프리팹 파일의 이름이
/// 아래와 같이 같아야 합니다.
/// ex) 오브젝트/프리팹 이름: sample,  경로: from MageUI/Resource/UI/Textures/
/// 
/// * rootLocation을 바꾸면 그 폴더로 로딩합니다.
/// </summary>

[DisallowMultipleComponent]
public class TextureLangSwitcher : BaseLangSwitcher
{
    public bool splitPlatform = false;

    public string rootLocation = "UI/Textures";
	
    private string _suffixTextureUri = string.Empty;
    public string suffixTextureUri
    {
        get { return _suffixTextureUri; }
        set { _suffixTextureUri = value; }
    }
	
	private Renderer _renderer;
	
	#region Inherited from BaseLangSwitcher
	protected override void DoInitAwake()
	{
		_renderer = GetComponent< Renderer >();
		if( splitPlatform )
		{
			// With splitPlatform the prefix is "<platform>/<store>/<rootLocation>/<name>_";
			// otherwise it is "<rootLocation>/<name>_", for example "UI/Textures/sample_".
			_suffixTextureUri = MgUnityHelper.platform.ConvertToString() + "/" + PrjSettings.instance.activePlatformSettings.appStore.ConvertToString() + "/" + rootLocation + "/" + name + "_";
		}
		else
		{
			_suffixTextureUri = splitPlatform ? rootLocation + "/" + name + "_" : rootLocation + "/" + name + "_";
		}
	}
	
	protected override void OnChangeLangUI( MageAppUILang newLang )
	{
		if( string.IsNullOrEmpty( rootLocation ) )
		{
			return;
		}
		// Uses the language's enum name, so the path becomes, for example,
		// "UI/Textures/sample_ko".
		string __lang = ( newLang != MageAppUILang.uni ) ? System.Enum.GetName( newLang.GetType() ,newLang ) : "uni";

		string __textureUri = _suffixTextureUri + __lang;
		
		Texture2D __texture = null;
		__texture = Resources.Load< Texture2D >( __textureUri );

		// Fallback order is the requested language, then "uni" (skipped if it was already tried),
		// then the default language string. If all of them fail, the material is left untouched.
		if( __texture == null )
		{
			if( __lang != "uni" )
			{
				__lang = "uni";
				__textureUri = _suffixTextureUri + __lang;
				
				__texture = Resources.Load< Texture2D >( __textureUri );
			}
			
			if( __texture == null )
			{
				__lang = AppSettings.instance.ui.defaultLangStr;
				__textureUri = _suffixTextureUri + __lang;
				
				__texture = Resources.Load< Texture2D >( __textureUri );
			}
		}
		
		if( __texture != null )
		{
			if( _renderer == null )
			{
				// Fetched again in case it is still null from DoInitAwake.
				_renderer = GetComponent< Renderer >();
			}
			
			if( _renderer != null )
			{
				Material __m = _renderer.material;
				__m.mainTexture = __texture;		
				
				string __propTextureName = string.Empty;
				
				// Uses the first name in AppConfig.propAlphaTextureInShader that the material's
				// shader has.
				for( int i = 0; i < AppConfig.propAlphaTextureInShader.Length; i++ )
				{
					if( __m.HasProperty( AppConfig.propAlphaTextureInShader[ i ] ) == true )
					{
						__propTextureName = AppConfig.propAlphaTextureInShader[ i ];
						break;
					}
				}
				
				if( !string.IsNullOrEmpty(__propTextureName) )
				{
					// The alpha texture uses whichever language actually loaded, with "_Alpha"
					// appended. If that texture doesn't exist, null is assigned to the slot.
					__textureUri = _suffixTextureUri + __lang + "_Alpha";
					
					__texture = Resources.Load< Texture2D >( __textureUri );
					
					__m.SetTexture( __propTextureName, __texture );	
				}
			}
		}
	}
	#endregion // Inherited from BaseLangSwitcher
}
