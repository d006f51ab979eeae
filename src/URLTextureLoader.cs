/*
 * Fetches a texture by URL for a callback, serving cached copies first and otherwise downloading
 * through DownloadManager and caching the result; failures, non-token responses and responses
 * whose text contains "GIF" yield the caller's default texture.
 */
using UnityEngine;

using System;



public class URLTextureLoader
{
	public delegate void OnTextureLoaded(Texture2D texture);
	
	private static URLTextureLoader _instance;
	private Texture2D failedTexture;
	
	// The lookup table for all cached textures:
	private readonly Cache<string, Texture> _cache = new Cache<string, Texture>();
	
	public URLTextureLoader()
	{
	}
	
	public static URLTextureLoader Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new URLTextureLoader();
			}
			return _instance;
		}
	}
	
	public void Load (string url, OnTextureLoaded callback, Texture2D defaultTex)
	{
		// A null or empty URL or a null callback returns without ever invoking the callback.
		if (string.IsNullOrEmpty(url) || callback == null)
		{
			return;
		}
		
		Texture2D tex = _cache.Get(url) as Texture2D;
		if (tex != null)
		{
			NotifyResponse(callback, tex);
			return;
		}
		
		DownloadManager.Instance.Load(url,
		                              new Responder(
										(url2, response) =>
										{
											AsyncToken token = response as AsyncToken;
											if(token != null){
												Texture2D t = (token.Response as WWW).texture;
												// The default texture replaces the decoded one here
												// and is then cached under this URL like any
												// download.
												if((token.Response as WWW).text.Contains("GIF")){
													t = defaultTex;
												}
												// Null textures are not cached, so a later call
												// downloads again.
												if(_cache.ContainsKey(url2) ==false && t != null){
													_cache.Put(url2, t);
												}
												NotifyResponse(callback, t);
											}
											else
											{
												NotifyResponse(callback, defaultTex);
											}
										},
										(url2, error) =>
										{
											NotifyResponse(callback, defaultTex);
										}
									  )
		                              );
	}
	
	private void NotifyResponse(OnTextureLoaded callback, Texture2D tex)
	{
		try {
		  // Exceptions from the callback are logged rather than passed to the loader.
		  callback(tex);
		} catch (Exception ex) {
            Debug.Log( "EXCEPTION:" + ex.ToString() );
        }
	}
}
