/*
 * Moves a buff object forward along its local z axis at BuffSpeed. Once CasterId holds an id, the
 * object sends one randomly chosen buff to that caster through NetworkSynchronization.DBuffImpact
 * and deletes itself. Objects owned by the local player are also deleted after drifting more than
 * 10 units from their start. BelongItem.IsDeteted stops later frames from acting again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BuffScript : MonoBehaviour {
	
	public string BuffName;
    private Vector3 StartPos;
    public float BuffSpeed;

    public string PlBelong = "";

	//поля дял баффа, активируемого действием
	public int CasterId;
	public string CasterBelong;
	

	
	private BelongItem belong;
	
	public List<string> Bufs = new List<string>();
	
	private System.Random rnd = new System.Random();
	
	void OnEnable()
	{
		// -1 means no caster has triggered the buff yet.
		CasterId = -1;
		CasterBelong = "";
		
        StartPos = transform.position;

        belong = GetComponent<BelongItem>();

        Bufs.Clear();
        Bufs.Add("heal");
        Bufs.Add("cooldown");
        Bufs.Add("mean");
	}
	
    void Update()
    {
        if (!belong.IsDeteted)
        {
            if ((StartPos - transform.position).magnitude > 10f)
            {
                if (belong.Belong == Network.player.guid)
                {
                    belong.IsDeteted = true;
                    NetworkSynchronization.DDelObject(belong.Id, belong.Belong);
                }
            }

			
			
			//касть бафф
			if (CasterId != -1)
			{
				belong.IsDeteted = true;
				
				// Each of heal, cooldown and mean is equally likely.
				NetworkSynchronization.DBuffImpact(CasterId, CasterBelong, Bufs[rnd.Next(0, Bufs.Count)]);
				
				NetworkSynchronization.DDelObject(belong.Id, belong.Belong);
			}
			
			
			
            ///движение в направлении вылета
            transform.Translate(new Vector3(0f, 0f, BuffSpeed * Time.deltaTime));
			
			
        }
    }
}
