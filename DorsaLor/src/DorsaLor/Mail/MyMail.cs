/*
 * The player's local mail list is kept in step with server responses here. OnGetMails rebuilds the
 * list through AddMail, which ignores ids already present. Deletes and claims are sent through the
 * player's request manager. Their responses remove the message locally through OnDelMail and raise
 * GUI events. Claim applies each attachment to the player and turns duplicates into resources: an
 * owned badge gives back its price, an owned hero gives its instant price, and builders above the
 * cap are paid in crystals.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DorsaLor.Info;
using UnityEngine;
namespace DorsaLor.Mail
{
	public class MyMail : IMail
  {
    private List<MailMessage> m_Mails = new List<MailMessage>();
    private PlayerInfo m_Player;
    #region Interface

    public MyMail(PlayerInfo player)
    {
      m_Player = player;
    }

    public List<MailMessage> GetMails()
    {
      return m_Mails;
    }

    public List<MailMessage> GetMailsToShow()
    {
      // Builds a new list on each call, leaving out hidden messages such as season rewards.
      return m_Mails.Where(message => !message.IsHidden()).ToList();
    }

    public void AddMail(SimpleJSONExt.JSONClass data, bool notif = false)
    {
      // Messages are matched only by id, so a repeated id is dropped without a notification.
      var isAlreadyThere = m_Mails.Any(mail => string.Equals(mail.GetId(), (string) data["id"]));
      if (isAlreadyThere)
      {
        return;
      }
      var message = MailMessage.ParseMessage(data);
      m_Mails.Add(message);
      if (notif)
      {
        GUIEventManager.OnGetMail();
      }
      // A season reward raises the league update even when notif is false, although that message
      // is hidden from GetMailsToShow.
      if (message.GetMessageType() == MailMessage.MessageType.SeasonReward)
      {
        GUIEventManager.OnSeasonLeagueUpdate(message.GetId());
      }
    }

    public void OnGetMails(SimpleJSONExt.JSONClass json)
    {
      // A null response is ignored, and a status other than "ok" is logged while the current list
      // is left untouched.
      if (json != null)
      {
        string status = json["status"];
        if (!status.Equals("ok"))
        {
          Debug.LogError("OnGetMails err: " + json.ToString());
          return;
        }
        // Clearing first means AddMail's duplicate check only sees mails from this response, and a
        // single OnGetMail event is raised for the whole batch.
        m_Mails.Clear();
        var data = json["value"].AsObject;
        var mailArray = data["mails"].AsArray;
        for (int i = 0; i < mailArray.Count; i++)
        {
          AddMail(mailArray[i].AsObject, false);
        }
        GUIEventManager.OnGetMail();
      }
    }
    /// <summary>
    /// Sends a delete request only when a mail with msg's id is in the list; nothing is removed
    /// locally here.
    /// </summary>
    private void DeleteMail(MailMessage msg)
    {
      for (int i = 0; i < m_Mails.Count; i++)
      {
        if (string.Equals(m_Mails[i].GetId(), msg.GetId()))
        {
          DeleteMail(msg.GetId());
          break;
        }
      }
    }

    /// <summary>
    /// Removes the first mail with this id. If none matches, the GUI event is raised with null.
    /// </summary>
    void OnDelMail(string id)
    {
      MailMessage target = null;
      for (int i = 0; i < m_Mails.Count; i++)
      {
        if (string.Equals(m_Mails[i].GetId(), id))
        {
          target = m_Mails[i];
          m_Mails.RemoveAt(i);
          break;
        }
      }
      GUIEventManager.OnDeleteMail(target);
    }

		/// <summary>
		/// On failure the GUI is still told, through a null argument; on success the id returned by
		/// the server is removed.
		/// </summary>
		public void OnDeleteMail(SimpleJSONExt.JSONClass json)
    {
      if (json != null)
      {
        UnityEngine.Debug.LogWarning("OnDeleteMail = " + json.ToString());
        string status = json["status"];
        if (!status.Equals("ok"))
        {
          UnityEngine.Debug.LogError("OnDeleteMail err: " + json.ToString());
          GUIEventManager.OnDeleteMail(null);
          return;
        }
        var data = json["value"].AsObject;
        string id = data["id"];
        OnDelMail(id);
      }
    }

    public void UpdateInformation()
    {
      // Passes no callback, so nothing in this method updates m_Mails.
      m_Player.GameManager.m_RequestManager.GetMails(null);
    }

    /// <summary>
    /// Only sends the request; the local list changes when the response reaches OnDeleteMail.
    /// </summary>
    public void DeleteMail(string mailId)
    {
      m_Player.GameManager.m_RequestManager.DeleteMail(mailId, null);
    }

    #endregion

    /// <summary>
    /// Each attachment is applied in turn and the amounts are tallied per resource; the message is
    /// removed locally once all attachments are handled.
    /// </summary>
    void Claim(MailMessageWithAttachments msg, SimpleJSONExt.JSONClass drop)
    {
      var rewards = msg.GetAttachments();
      int wasMagic = 0, wasCrystals = 0, wasUnics = 0;

      for (var rewardIdx = 0; rewardIdx < rewards.Count; ++rewardIdx)
      {
        var reward = rewards[rewardIdx];
        switch (reward.GetAttachmentType())
        {
          case MailMessageWithAttachments.AttachmentType.Crystals:
          {
            var amount = (int) reward.GetValue();
            wasCrystals += amount;
            m_Player.AddCrystals(amount);    
            break;
          }
          case MailMessageWithAttachments.AttachmentType.Magic:
          {
            var amount = (int) reward.GetValue();
            wasMagic += amount;
            m_Player.AddMagic(amount);
            break;
          }
          case MailMessageWithAttachments.AttachmentType.Unics:
          {
            var amount = (int) reward.GetValue();
            wasUnics += amount;
            m_Player.AddUnics(amount);    
            break;
          }
          case MailMessageWithAttachments.AttachmentType.Badge:
          {
            var badgeId = (int) reward.GetValue();

            var badge = ShopParameters.GetBadges().GetBadge(badgeId);
            if (badge == null)
            {
              Debug.LogErrorFormat("ClaimMailReward: no such badge => {0}", badgeId);
              // An unknown badge id is logged and skipped, moving on to the next attachment.
              continue;
            }
                        
            var playerBadges = m_Player.GetBadgesInfo();
            
            // An already owned badge gives back its price in crystals, if it has one; otherwise it
            // is added to the player.
            if (playerBadges.HasBadge(badgeId))
            {
              // return badge price
              
              if (badge.HasPrice())
              {
                var amount = badge.GetPrice();
                wasCrystals += amount;
                m_Player.AddCrystals(amount);
              }

            }
            else
            {
              playerBadges.AddBadge(badgeId);
            }
                      
            break;
          }
          case MailMessageWithAttachments.AttachmentType.Chest:
          {
            if (drop != null)
            {
              // The drop from the server response replaces the attachment's string value before
              // the chest is given.
              var parsedDrop = new DropChests.DropInfo(drop);
              reward.SetValue(parsedDrop);    
              m_Player.GiveChestDrop(parsedDrop);
            }
            else
            {
              Debug.LogError("drop is null");
            }
            
            break;
          }
          case MailMessageWithAttachments.AttachmentType.Builders:
          {
            var buildersCount = (int) reward.GetValue();
                        
            var maxBuildersCount = CommonParameters.GetBuildersInfo().GetMaxBuildersCount();
            var currentBuildersCount = m_Player.BuildingManager.m_BuildersCount;

            // add builders up to max
            if (currentBuildersCount < maxBuildersCount)
            {
              var toAdd = Mathf.Min(maxBuildersCount - currentBuildersCount, buildersCount);
              buildersCount -= toAdd;
              m_Player.BuildingManager.AddBuilders(toAdd);
            }
            
            if (buildersCount == 0) break;

            // giving starter price per builder
                        
            var price = CommonParameters.GetBuildersInfo().GetPrice(2) * buildersCount;
            wasCrystals += price;
            m_Player.AddCrystals(price);

            break;
          }
          case MailMessageWithAttachments.AttachmentType.Hero:
          {
            var heroName = (string) reward.GetValue();

            var hero = EnumHelper.ParseEnum<HeroType>(heroName);
            
            // An owned hero gives its instant price as resources, tallied per price type; a hero
            // the player does not own changes nothing in this branch.
            if (m_Player.HasCharacter(hero))
            {
	            var price = CommonParameters.GetCharsInfo().GetInstantPrice(hero);
              // has already
              m_Player.AddResources(price);

              for (var i = 0; i < price.m_PriceList.Count; i++)
              {
                var res = price.m_PriceList[i];
                switch (res.m_Type)
                {
                  case PriceType.Magic:
                    wasMagic += res.m_Count;
                    break;
                  case PriceType.Unics:
                    wasUnics += res.m_Count;
                    break;
                  case PriceType.Crystals:
                    wasCrystals += res.m_Count;
                    break;
                }
              }
            }
            else
            {
              // new hero
            }
            break;
          }
          default:
          {
            // invalid type - maybe in future version of client            
            Debug.LogErrorFormat("ClaimMailReward: unhandled attachment type {0} for msg {1}", 
              reward.GetAttachmentType().ToString(), msg.GetId());
            break;
          }
        }
      }

			// Runs after every attachment, so the GUI's delete event fires once per claim.
			OnDelMail(msg.GetId());
    }

    /// <summary>
    /// Returns at once after sending the request; the rewards are applied later in the callback. A
    /// missing id gives NoSuchMail, and so does a mail that is not MailMessageWithAttachments.
    /// </summary>
    public InstanceErrors ClaimMailReward(string mailId)
    {
      MailMessageWithAttachments target = null;
      for (int i = 0; i < m_Mails.Count; i++)
      {
        if (string.Equals(m_Mails[i].GetId(), mailId))
        {
          target = m_Mails[i] as MailMessageWithAttachments;
          break;
        }
      }

      if (target == null)
      {
        return InstanceErrors.NoSuchMail;
      }

      // The callback captures target, so Claim runs on that object even if the list changed while
      // the request was pending.
      m_Player.GameManager.m_RequestManager.ClaimMailReward(mailId, (BaseRequest request) =>
      {
        if (request.m_Status == RequestStatus.Success)
        {
          // "drop" is optional; without it null is passed, and any Chest attachment only logs an
          // error.
          OnClaimMailReward(target, request.m_Responce.ContainsKey("drop")
          ? request.m_Responce["drop"].AsObject
          : null);
          GUIEventManager.OnClaimMailReward(target);
        }
        else
        {
          Debug.LogErrorFormat("ClaimMailReward: can't claim {0} => {1}", mailId, request.m_Responce.ToString());
          GUIEventManager.OnClaimMailReward(null);
        }
      });
      return InstanceErrors.NoError;
    }

    private void OnClaimMailReward(MailMessageWithAttachments msg, SimpleJSONExt.JSONClass drop)
    {
      Claim(msg, drop);
      
    }

  }
}
