/*
 * Area response model holding a list of areas and global stories.
 */
using System.Collections.Generic;

public class AreaResponse :Model {
	
	public List<Area> areas;
	public GlobalStory[] global_stories;
}
