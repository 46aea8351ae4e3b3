/*
 * Wires the Huldra's four states into a cycle. Play leads to Attack or Flee, Attack leads to Flee
 * or back to Play, Flee leads to Hidden or straight to Attack, and Hidden leads back to Play. Each
 * transition gets only a condition delegate, built from the Huldra's flags and the public fields
 * of the states.
 */
using UnityEngine;

public class HuldraFSM {

    public static FSMMachine CreateMachine(Huldra huldra){

        FSMMachine fsm = huldra.GetComponent<FSMMachine>();
        if (fsm == null) fsm = huldra.gameObject.AddComponent<FSMMachine>();
		
        HuldraPlay huldraPlay = new HuldraPlay(fsm, huldra);
        HuldraAttack huldraAttack = new HuldraAttack(fsm, huldra);
        HuldraHidden huldraHidden = new HuldraHidden(fsm, huldra);
        HuldraFlee huldraFlee = new HuldraFlee(fsm, huldra);

        CharacterTransition pToA = 
            new CharacterTransition(fsm, huldraPlay, huldraAttack, false, huldra);
        pToA.SetDelegates(null, 
            () => {
                // She attacks only after the play state has ended and the player is currently
                // huntable.
                return 
                    huldraPlay.notFunAnymore 
                        && huldra.playerIsHuntable.IsTrue; });

        CharacterTransition pToF = 
            new CharacterTransition(fsm, huldraPlay, huldraFlee, false, huldra);
        pToF.SetDelegates(null, 
            () => {
                // The && binds first, so this reads as: hurt for 0.7 seconds and not immune, or
                // the player unhuntable for over 3 seconds, or the player near a point light.
                return 
                    huldra.beingHurt.TimeTrueFor >= 0.7f && !huldra.immuneToLight 
                        || huldra.playerIsHuntable.TimeSinceTrue > 3f 
                        || huldra.playerInLight.IsTrue; });

        CharacterTransition aToF = 
            new CharacterTransition(fsm, huldraAttack, huldraFlee, false, huldra);
        aToF.SetDelegates(null, 
            () => {
                // After a kill she stays in Attack no matter how much light she takes.
                return 
                    huldra.beingHurt.TimeTrueFor >= 0.7f 
                        && !huldra.immuneToLight 
                        && !huldraAttack.kill; });
				
		CharacterTransition aToP =
			new CharacterTransition(fsm, huldraAttack, huldraPlay, false, huldra);
		aToP.SetDelegates(null, 
			() => {
				// Losing the player for over a second sends her back to playing, unless the kill
				// has happened.
				return
					huldra.playerIsHuntable.TimeSinceTrue > 1f
						&& !huldraAttack.kill; });

        CharacterTransition fToH = 
            new CharacterTransition(fsm, huldraFlee, huldraHidden, false, huldra);
        fToH.SetDelegates(null, 
            () => {
                return 
                    huldraFlee.finishedFleeing && !huldra.immuneToLight; });
					
		CharacterTransition fToA =
			new CharacterTransition(fsm, huldraFlee, huldraAttack, false, huldra);
		fToA.SetDelegates(null,
			() => {
				// Once immune she turns straight back to attack instead of hiding, which is also
				// why the flee-to-hidden transition requires her not to be immune.
				return
					huldra.immuneToLight; });

        CharacterTransition hToP = 
            new CharacterTransition(fsm, huldraHidden, huldraPlay, false, huldra);
        hToP.SetDelegates(null, 
            () => {
                return 
                    huldraHidden.readyToAttackAgain; });

        return fsm;
    }
}
