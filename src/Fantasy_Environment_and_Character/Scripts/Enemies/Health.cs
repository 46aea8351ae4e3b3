/*
 * Tracks hit points from 0 to 100, regenerating them linearly each frame and telling the attached
 * Character to die whenever the value is set to zero or below.
 */
using UnityEngine;

public class Health : MonoBehaviour {

    [Tooltip("Time to heal from zero to full")]
    public float RegenerationTime = 120;

    private float health;
    private float maxHealth = 100;
    private float injuredMultiplier = 0.5f;

    private Character character;

    public float HealthPoints { 
        
        get {
        
            return health;
            
        } 
        
        private set {
        
            health = value;
            
            if (health <= 0) {
                
                health = 0;
                
                if (character != null) {
                
                    character.Die();
                    
                }
                
            }
        
        }
        
    }
    
    public bool Damaged {
        
        get {
        
            // True below half of the maximum, so under 50 points.
            return health < maxHealth * injuredMultiplier;
            
        }
        
    }
    
    public void Damage(float damage) {
        
        HealthPoints -= damage;
        
    }

	private void Awake () {
		
		character = GetComponent<Character>();
		health = maxHealth;
		
	}
	
	private void Update () {
		
        // Each second this adds maxHealth / RegenerationTime, about 0.83 points with the defaults,
        // so a refill from zero takes 120 seconds.
        HealthPoints = Mathf.Clamp(HealthPoints + Time.deltaTime * maxHealth / RegenerationTime, 0, maxHealth);
		
	}
		
}
