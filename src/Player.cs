/*
 * Holds health and routes Kill and SetActive to a BotController or PlayerController, chosen by
 * isBot.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public bool isBot;
    public int health;
    public int maxHealth = 5000;

    /// <summary>
    /// Bots start with 5 health and the player with maxHealth.
    /// </summary>
    private void Start()
    {
        if (isBot)
        {
            health = 5;
        }
        else
        {
            health = maxHealth;
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// The isActive check keeps an already dead or disabled character from dying twice.
    /// </summary>
    public void Kill()
    {
        health = 0;
        if (isBot)
        {
            if (GetComponent<BotController>().isActive)
            {
                GetComponent<BotController>().Death();
            }
        }
        else
        {
            if (GetComponent<PlayerController>().isActive)
            {
                GetComponent<PlayerController>().Die();
            }
        }
    }

    public void SetActive(bool on)
    {
        if (isBot)
            GetComponent<BotController>().isActive = on;
        else
            GetComponent<PlayerController>().isActive = on;
    }
}
