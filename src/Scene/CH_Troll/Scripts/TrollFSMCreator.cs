/*
 * Builds the troll's default state machine on the troll's object. States are nested in groups:
 * Loiter holds Wander, Stand and Sit; Alone holds Loiter and Travel; Peaceful holds Alone and
 * Investigate. Chase, Attack and Search belong to no group. Each transition takes a source, a
 * target and two delegates. The first delegate, where given, draws a random threshold into
 * trollFloat, and the second is the condition that reads it along with the troll's detection
 * flags.
 */
using UnityEngine;

public class TrollFSMCreator
{
	//Creates default troll FSM
	public static FSMMachine CreateTrollFSM(CH_TrollAI troll)
	{
		//Initialize FSM and Stateroups
		FSMMachine fsm = troll.gameObject.AddComponent<FSMMachine>();

		FSMStateGroup g_Peaceful = new FSMStateGroup(fsm, "group_Peaceful");
		FSMStateGroup g_Alone = new FSMStateGroup(fsm, "group_Alone");

		FSMStateGroup g_Loiter = new FSMStateGroup(fsm, "group_Loiter");

		//Instantiate states
		TrollState_LoiterWander s_LoiterWander = new TrollState_LoiterWander(fsm);
		TrollState_LoiterStand s_LoiterStand = new TrollState_LoiterStand(fsm);
		TrollState_LoiterSit s_LoiterSit = new TrollState_LoiterSit(fsm);

		TrollState_TravelToGoal s_Travel = new TrollState_TravelToGoal(fsm);

		TrollState_Investigate s_Investigating = new TrollState_Investigate(fsm);
		TrollState_Chase s_Chasing = new TrollState_Chase(fsm);
		TrollState_Attack s_Attack = new TrollState_Attack(fsm);
		TrollState_SearchForPlayer s_Search = new TrollState_SearchForPlayer(fsm);

		s_LoiterWander.SetParentGroup(g_Loiter);
		s_LoiterStand.SetParentGroup(g_Loiter);
		s_LoiterSit.SetParentGroup(g_Loiter);

		g_Loiter.SetParentGroup(g_Alone);

		s_Travel.SetParentGroup(g_Alone);

		g_Alone.SetParentGroup(g_Peaceful);

		s_Investigating.SetParentGroup(g_Peaceful);

		//Loiter
		TrollTransition t_WanderToStand = new TrollTransition(fsm, s_LoiterWander, s_LoiterStand, false, troll);
		t_WanderToStand.SetDelegates(
			() =>
		{
			// Wandering lasts 15 to 20 s before the troll stands.
			t_WanderToStand.trollFloat = UnityEngine.Random.Range(15.0f, 20.0f);
		},
			() => 
		{
			return (s_LoiterWander.GetTimeInState() >= t_WanderToStand.trollFloat);
		});

		TrollTransition t_StandToWander = new TrollTransition(fsm, s_LoiterStand, s_LoiterWander, false, troll);
		t_StandToWander.SetDelegates(
			() =>
		{
			// Standing has two timed exits, to Wander at 10 to 20 s and to Sit at 15 to 20 s, both
			// timed from the same state clock; the smaller draw is reached first.
			t_StandToWander.trollFloat = UnityEngine.Random.Range(10.0f, 20.0f);
		},
			() =>
		{
			return (s_LoiterStand.GetTimeInState() >= t_StandToWander.trollFloat);
		});
		
		TrollTransition t_StandToSit = new TrollTransition(fsm, s_LoiterStand, s_LoiterSit, false, troll);
		t_StandToSit.SetDelegates(
			() =>
		{
			t_StandToSit.trollFloat = UnityEngine.Random.Range(15.0f, 20.0f);
		},
			() =>
		{
			return (s_LoiterStand.GetTimeInState() >= t_StandToSit.trollFloat);
		});
		
		TrollTransition t_SitToWander = new TrollTransition(fsm, s_LoiterSit, s_LoiterWander, false, troll);
		t_SitToWander.SetDelegates(
			() =>
		{
			// Sitting lasts 30 to 70 s before the troll wanders again.
			t_SitToWander.trollFloat = UnityEngine.Random.Range(30.0f, 70.0f);
		},
			() =>
		{
			return (s_LoiterSit.GetTimeInState() >= t_SitToWander.trollFloat);
		});
		
		//Peaceful
		TrollTransition t_AloneToInvestigate = new TrollTransition(fsm, g_Alone, s_Investigating, false, troll);
		t_AloneToInvestigate.SetDelegates(
			null,
			() =>
		{
			return (troll.detectionLevel1.IsTrue && troll.playerIsHuntable.IsTrue);
		});
		
		TrollTransition t_InvestigateToAlone = new TrollTransition(fsm, s_Investigating, g_Alone, false, troll);
		t_InvestigateToAlone.SetDelegates(
			() =>
		{
			t_InvestigateToAlone.trollFloat = UnityEngine.Random.Range(5.0f, 10.0f);
		},
			() =>
		{
			// The troll returns to its routine only after 5 s with no level 1 detection and after
			// it has stopped walking for the drawn 5 to 10 s.
			return (troll.detectionLevel1.TimeSinceTrue > 5.0f && troll.IsWalking.TimeSinceTrue > t_InvestigateToAlone.trollFloat);
		});

		TrollTransition t_PeaceToChasing = new TrollTransition(fsm, g_Peaceful, s_Chasing, false, troll);
		t_PeaceToChasing.SetDelegates
			(
			null,
			() =>
		{
			// Level 2 must hold for more than 0.2 s, so a one-frame detection does not start a
			// chase.
			return (troll.detectionLevel2.TimeTrueFor > 0.2f && troll.playerIsHuntable.IsTrue);
		}
			);

		TrollTransition t_ChasingToAttack = new TrollTransition(fsm, s_Chasing, s_Attack, false, troll);
		t_ChasingToAttack.SetDelegates(
			null,
			() =>
		{
			// kill is computed each frame by the chase state; the attack also waits while the
			// player is occupied.
			return s_Chasing.kill && !GameManager.Instance.PlayerOccupied;

		});

		TrollTransition t_ChaseToSearch = new TrollTransition(fsm, s_Chasing, s_Search, false, troll);
		t_ChaseToSearch.SetDelegates(
			() =>
		{
			t_ChaseToSearch.trollFloat = UnityEngine.Random.Range(3.0f, 5.0f);
		},
			() =>
		{
			// The search starts after the player goes unnoticed for 3 to 5 s, or after the player
			// has been unhuntable for over a second.
			return (troll.detectionLevel1.TimeSinceTrue > t_ChaseToSearch.trollFloat || troll.playerIsHuntable.TimeSinceTrue > 1.0f);
		});

		TrollTransition t_SearchToChase = new TrollTransition(fsm, s_Search, s_Chasing, false, troll);
		t_SearchToChase.SetDelegates(null,
			() =>
		{
			return troll.detectionLevel2.IsTrue;
		});

		TrollTransition t_SearchToPeaceful = new TrollTransition(fsm, s_Search, g_Peaceful, false, troll);
		t_SearchToPeaceful.SetDelegates(
			() =>
		{
			t_SearchToPeaceful.trollFloat = UnityEngine.Random.Range(10.0f, 20.0f);
		},
			() =>
		{
			// The troll calms down after 10 to 20 s of searching with 5 s of no level 1 detection,
			// or after 3 s of the player being unhuntable.
			return ((s_Search.GetTimeInState() > t_SearchToPeaceful.trollFloat && troll.detectionLevel1.TimeSinceTrue > 5.0f) || troll.playerIsHuntable.TimeSinceTrue > 3.0f);
		});

		// Travelling to goal
		TrollTransition t_TravelToLoiter = new TrollTransition(fsm, s_Travel, g_Loiter, false, troll);
		t_TravelToLoiter.SetDelegates(
			null,
			() =>
		{
			// Both travel exits need the troll to have stopped walking and at least 5 s in the
			// state; sleepAfterTravel picks exactly one of them.
			return (troll.IsWalking.IsTrue == false && s_Travel.GetTimeInState() >= 5.0f && !troll.sleepAfterTravel);
		});

		TrollTransition t_TravelToSleep = new TrollTransition(fsm, s_Travel, s_LoiterSit, false, troll);
		t_TravelToSleep.SetDelegates(
			null,
			() =>
		{
			return (troll.IsWalking.IsTrue == false && s_Travel.GetTimeInState() >= 5.0f && troll.sleepAfterTravel);
		});

		//return fsm with all states set up
		return fsm;
	}
}
