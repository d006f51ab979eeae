/*
 * Names the bundle resource route; ServerApi skips its no-connection retry prompt for this path.
 */
using System.Collections.Generic;

public class ApiBundleList :Model{
	public static string resource {
		get {		
			return "/resource/bundles";
		}	
	}
	
	private List<BundleUpdateItem> bundleUpdateList;
}
