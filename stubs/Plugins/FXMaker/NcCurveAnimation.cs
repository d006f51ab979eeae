// Stand-in for FXMaker's NcCurveAnimation effect component: holds its curve settings.
using System.Collections.Generic;
using UnityEngine;

public class NcCurveAnimation : MonoBehaviour
{
	public class NcInfoCurve
	{
		public float m_fValueScale = 1f;
	}

	public List<NcInfoCurve> m_CurveInfoList = new List<NcInfoCurve>();

	/// The effect's prefab is not here, so a curve asked for that is not set up yet is made then.
	public NcInfoCurve GetCurveInfo(int nIndex)
	{
		while (m_CurveInfoList.Count <= nIndex)
			m_CurveInfoList.Add(new NcInfoCurve());
		return m_CurveInfoList[nIndex];
	}
}
