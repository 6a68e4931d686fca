/*
 * Decodes the result strings for HSP plugin calls and passes them on to typed callbacks.
 * Handler-based messages begin with a handler id, which is looked up in sHandlerMap. When the
 * object found there has the expected callback type, the remaining fields are read from res in a
 * fixed order by the HSPUnityPlugin getters, and the callback is called once with the decoded
 * values. Listener messages instead call every listener in the matching static set. Each method
 * first writes the raw string to HSPUnityPlugin.Log.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class HSPUnityPluginController : MonoBehaviour {

    // Callback
    public void hsp_achievement_loadAchievedInfo_onAchievedInfoLoad( string res ) {
        // Every handler-based message starts with the handler id, which looks up the callback
        // registered for the request. The fields after it are read in a fixed order, each call
        // consuming the next value from res.
        HSPUnityPlugin.Log ( "hsp_achievement_loadAchievedInfo_onAchievedInfoLoad : "  + res );
        // Starts at -1, and through the ref parameter it keeps that value unless GetIntValue
        // writes to it.
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        // When the registered object is not the expected callback type, nothing else is read and
        // no callback runs.
        if( handler != null && handler is HSPAchievement.HSPLoadAchievedInfoCB ) {
            // Achieved count, not-achieved count and the result code arrive in that order.
            int achievedAchievementCount = 0;
            HSPUnityPlugin.GetIntValue(ref res, ref achievedAchievementCount);

            int notAchievedAchievementCount = 0;
            HSPUnityPlugin.GetIntValue(ref res, ref notAchievedAchievementCount);

            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            // HSPResult is built from the raw code and passed to the callback after the two
            // counts.
            HSPResult result = new HSPResult (resultType);

            ( (HSPAchievement.HSPLoadAchievedInfoCB)handler ).OnAchievedInfoLoad( achievedAchievementCount, notAchievedAchievementCount, result );
        }
    }

    /// <summary>
    /// The message holds only the handler id and the result code.
    /// </summary>
    public void hsp_achievement_reportAchievement_onAchievementReport( string res ) {
        HSPUnityPlugin.Log ( "hsp_achievement_reportAchievement_onAchievementReport : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        // Only the result code is read after the id, and only when the handler is an
        // HSPReportAchievementCB.
        if( handler != null && handler is HSPAchievement.HSPReportAchievementCB ) {
            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);
    
            ( (HSPAchievement.HSPReportAchievementCB)handler ).OnAchievementReport( result );
        }
    }

    /// <summary>
    /// Uses the same two-field layout as the achievement report, handler id and then result code;
    /// only the callback type differs.
    /// </summary>
    public void hsp_bip_reportGameMetaInfo_onGameMetaInfoReport( string res ) {
        HSPUnityPlugin.Log ( "hsp_bip_reportGameMetaInfo_onGameMetaInfoReport : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        if( handler != null && handler is HSPBip.HSPReportGameMetaInfoCB ) {
            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);
    
            ( (HSPBip.HSPReportGameMetaInfoCB)handler ).OnGameMetaInfoReport( result );
        }
    }

    public void hsp_bip_reportInflowStep_onInflowStepReport( string res ) {
        HSPUnityPlugin.Log ( "hsp_bip_reportInflowStep_onInflowStepReport : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        // Checked against HSPReportInflowStepCB, so a handler registered for another BIP report is
        // ignored even though the layout matches.
        if( handler != null && handler is HSPBip.HSPReportInflowStepCB ) {
            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);
    
            ( (HSPBip.HSPReportInflowStepCB)handler ).OnInflowStepReport( result );
        }
    }

    /// <summary>
    /// A third BIP report with the id-then-result layout; its handler must be an
    /// HSPReportConnectedInfoCB.
    /// </summary>
    public void hsp_bip_reportConnectedInfo_onConnectedInfoReport( string res ) {
        HSPUnityPlugin.Log ( "hsp_bip_reportConnectedInfo_onConnectedInfoReport : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        if( handler != null && handler is HSPBip.HSPReportConnectedInfoCB ) {
            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);
    
            ( (HSPBip.HSPReportConnectedInfoCB)handler ).OnConnectedInfoReport( result );
        }
    }

    public void hsp_cgp_checkPromotion_onCheckPromotion( string res ) {
        HSPUnityPlugin.Log ( "hsp_cgp_checkPromotion_onCheckPromotion : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        if( handler != null && handler is HSPCGP.HSPCheckPromotionCB ) {
            // The promotion state comes before the result code. It is cast to HSPPromotionState
            // without a range check, and C# enum casts accept any int, so an unknown code reaches
            // the callback as a value with no name.
            int promotionState = 0;
            HSPUnityPlugin.GetIntValue(ref res, ref promotionState);

            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);
    
            ( (HSPCGP.HSPCheckPromotionCB)handler ).OnCheckPromotion( (HSPCGP.HSPPromotionState)promotionState, result  );
        }
    }

    public void hsp_cgp_sendCustomData_onSendCustomData( string res ) {
        HSPUnityPlugin.Log ( "hsp_cgp_sendCustomData_onSendCustomData : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        // Only the result code follows the handler id here.
        if( handler != null && handler is HSPCGP.HSPSendCustomDataCB ) {
            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);
    
            ( (HSPCGP.HSPSendCustomDataCB)handler ).OnSendCustomData( result  );
        }
    }

    public void hsp_coin_requestCoinAction_onCoinAction( string res ) {
        HSPUnityPlugin.Log( "hsp_coin_requestCoinAction_onCoinAction : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        // A coin action reports a single balance, not the three-way split that the balance query
        // sends.
        if( handler != null && handler is HSPCoin.HSPCoinActionCB ) {
            long balance = 0;
            // The balance is read as a long, so it must be taken with GetLongValue; reading it as
            // an int would leave the rest of the message misaligned.
            HSPUnityPlugin.GetLongValue( ref res, ref balance);

            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);
    
            ( (HSPCoin.HSPCoinActionCB)handler ).OnCoinAction( balance, result );
        }
    }

    /// <summary>
    /// Reset reports through the same HSPCoinActionCB as a coin action, with the new balance first.
    /// </summary>
    public void hsp_coin_resetCoin_onCoinAction( string res ) {
        HSPUnityPlugin.Log( "hsp_coin_resetCoin_onCoinAction : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        if( handler != null && handler is HSPCoin.HSPCoinActionCB ) {
            long balance = 0;
            // Read as a long, for the same alignment reason as in the coin action message above.
            HSPUnityPlugin.GetLongValue( ref res, ref balance);

            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);
    
            ( (HSPCoin.HSPCoinActionCB)handler ).OnCoinAction( balance, result );
        }
    }

    public void hsp_coin_migrateCoin_onCoinMigration( string res ) {
        HSPUnityPlugin.Log( "hsp_coin_migrateCoin_onCoinMigration : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        // The migration message shares the balance layout of the balance query: three longs, then
        // the result code.
        if( handler != null && handler is HSPCoin.HSPMigrateCoinCB ) {
            long balance = 0;
            HSPUnityPlugin.GetLongValue( ref res, ref balance);

            // purchased and earnedFromAct follow the balance in this order; swapping these two
            // reads would pass each value in the other's place without any error.
            long purchased = 0;
            HSPUnityPlugin.GetLongValue( ref res, ref purchased);

            long earnedFromAct = 0;
            HSPUnityPlugin.GetLongValue( ref res, ref earnedFromAct);

            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);
            HSPResult result = new HSPResult (resultType);
    
            ( (HSPCoin.HSPMigrateCoinCB)handler ).OnCoinMigration( balance, purchased, earnedFromAct, result );
        }
    }

    public void hsp_coin_queryCoinBalance_onQueryCoinBalance( string res ) {
        HSPUnityPlugin.Log( "hsp_coin_queryCoinBalance_onQueryCoinBalance : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        // Reads the balance, the purchased coins and the coins earned from activity as longs, then
        // the result code.
        if( handler != null && handler is HSPCoin.HSPQueryCoinBalanceCB ) {
            long balance = 0;
            HSPUnityPlugin.GetLongValue( ref res, ref balance);

            long purchased = 0;
            HSPUnityPlugin.GetLongValue( ref res, ref purchased);

            long earnedFromAct = 0;
            HSPUnityPlugin.GetLongValue( ref res, ref earnedFromAct);

            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);
    
            ( (HSPCoin.HSPQueryCoinBalanceCB)handler ).OnQueryCoinBalance( balance, purchased, earnedFromAct, result );
        }
    }

    /// <summary>
    /// The cached query has the same layout and callback type as the live balance query; only the
    /// message name differs.
    /// </summary>
    public void hsp_coin_queryCachedCoinBalance_onQueryCoinBalance( string res ) {
        HSPUnityPlugin.Log( "hsp_coin_queryCachedCoinBalance_onQueryCoinBalance : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        if( handler != null && handler is HSPCoin.HSPQueryCoinBalanceCB ) {
            long balance = 0;
            HSPUnityPlugin.GetLongValue( ref res, ref balance);

            long purchased = 0;
            HSPUnityPlugin.GetLongValue( ref res, ref purchased);

            long earnedFromAct = 0;
            HSPUnityPlugin.GetLongValue( ref res, ref earnedFromAct);

            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);
    
            ( (HSPCoin.HSPQueryCoinBalanceCB)handler ).OnQueryCoinBalance( balance, purchased, earnedFromAct, result );
        }
    }

    public void hsp_coin_queryCoinHistory_onQueryCoinHistory( string res ) {
        HSPUnityPlugin.Log( "hsp_coin_queryCoinHistory_onQueryCoinHistory : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        if( handler != null && handler is HSPCoin.HSPQueryCoinHistoryCB ) {
            // The list is created even when the length is zero, and the callback then gets an
            // empty list.
            List<HSPCoinHistory> coinHists = new List<HSPCoinHistory>();
            int coinHistsLength = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref coinHistsLength );
            // Each history entry is one int index. A length of zero or less skips the loop, and
            // the balance fields are read next either way.
            for( int i = 0; i<coinHistsLength; ++i ) {
                int coinHistIndex = 0;
                HSPUnityPlugin.GetIntValue( ref res, ref coinHistIndex );
                // HSPCoinHistory is built from the index alone, since each entry in this message
                // is just one int.
                HSPCoinHistory hist = new HSPCoinHistory( coinHistIndex );

                coinHists.Add( hist ); 
            }
            
            // The three balances follow the history list in this order: balance, purchased, earned
            // from activity.
            long balance = 0;
            HSPUnityPlugin.GetLongValue( ref res, ref balance);

            long purchased = 0;
            HSPUnityPlugin.GetLongValue( ref res, ref purchased);

            long earnedFromAct = 0;
            HSPUnityPlugin.GetLongValue( ref res, ref earnedFromAct);

            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);
    
            ( (HSPCoin.HSPQueryCoinHistoryCB)handler ).OnQueryCoinHistory( coinHists, balance, purchased, earnedFromAct, result );
        }
    }


    public void hsp_core_login_onLogin( string res ) {
        HSPUnityPlugin.Log ( "hsp_core_login_onLogin : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        if( handler != null && handler is HSPCore.HSPLoginCB ) {
            // Login is laid out with the result code first and the session flag after it, the
            // reverse of most other messages; the reads must follow that order.
            int resultType = 0;
            HSPUnityPlugin.GetIntValue(ref res, ref resultType);
            HSPResult result = new HSPResult(resultType);

            // True when the login replaced the earlier session, as reported by the native side.
            bool sessionChanged = false;
            HSPUnityPlugin.GetBoolValue( ref res, ref sessionChanged);

            ( (HSPCore.HSPLoginCB)handler ).OnLogin( result, sessionChanged );
        }
    }

    public void hsp_core_logout_onLogout( string res ) {
        HSPUnityPlugin.Log ( "hsp_core_logout_onLogout : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        // Logout, suspend, account reset, withdrawal and account mapping each carry only the
        // result code after the handler id.
        if( handler != null && handler is HSPCore.HSPLogoutCB ) {
            int resultType = 0;
            HSPUnityPlugin.GetIntValue(ref res, ref resultType);
            HSPResult result = new HSPResult(resultType);

            ( (HSPCore.HSPLogoutCB)handler ).OnLogout( result );
        }
    }

    public void hsp_core_suspend_onSuspend( string res ) {
        HSPUnityPlugin.Log ( "hsp_core_suspend_onSuspend : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        // Same layout as logout; only the callback type, HSPSuspendCB, differs.
        if( handler != null && handler is HSPCore.HSPSuspendCB ) {
            int resultType = 0;
            HSPUnityPlugin.GetIntValue(ref res, ref resultType);
            HSPResult result = new HSPResult(resultType);

            ( (HSPCore.HSPSuspendCB)handler ).OnSuspend( result );
        }
    }

    public void hsp_core_resetAccount_onAccountReset( string res ) {
        HSPUnityPlugin.Log ( "hsp_core_resetAccount_onAccountReset : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        // This reply goes to the HSPResetAccountCB registered for the request; the broadcast reset
        // listeners are driven by their own messages below.
        if( handler != null && handler is HSPCore.HSPResetAccountCB ) {
            int resultType = 0;
            HSPUnityPlugin.GetIntValue(ref res, ref resultType);
            HSPResult result = new HSPResult(resultType);

            ( (HSPCore.HSPResetAccountCB)handler ).OnAccountReset( result );
        }
    }

    public void hsp_core_withdrawAccount_onAccountWithdraw( string res ) {
        HSPUnityPlugin.Log ( "hsp_core_withdrawAccount_onAccountWithdraw : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        // A handler of any other type makes this a no-op beyond the log line.
        if( handler != null && handler is HSPCore.HSPWithdrawAccountCB ) {
            int resultType = 0;
            HSPUnityPlugin.GetIntValue(ref res, ref resultType);
            HSPResult result = new HSPResult(resultType);

            ( (HSPCore.HSPWithdrawAccountCB)handler ).OnAccountWithdraw( result );
        }
    }

    public void hsp_core_requestMappingToAccount_onIdpIDMap( string res ) {
        HSPUnityPlugin.Log ( "hsp_core_requestMappingToAccount_onIdpIDMap : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        // Reports the mapping request to HSPRequestMappingToAccountCB; the before-mapping and
        // after-mapping listeners have their own messages.
        if( handler != null && handler is HSPCore.HSPRequestMappingToAccountCB ) {
            int resultType = 0;
            HSPUnityPlugin.GetIntValue(ref res, ref resultType);
            HSPResult result = new HSPResult(resultType);

            ( (HSPCore.HSPRequestMappingToAccountCB)handler ).OnIdpIDMap( result );
        }
    }

    public void hsp_core_requestServerUTC_onServerUTCReceive( string res ) {
        HSPUnityPlugin.Log ( "hsp_core_requestServerUTC_onServerUTCReceive : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        if( handler != null && handler is HSPCore.HSPRequestServerUTCCB ) {
            string serverUTC = string.Empty;
            // The server time comes before the result code in this message, so the string must be
            // taken first or every later field would be misread.
            HSPUnityPlugin.GetStringValue( ref res, ref serverUTC);
            DateTime serverUTCTime = new DateTime();
            // TryParseExact needs exactly 14 digits laid out as four-digit year, month, day, hour,
            // minute, second. Any other text leaves the default DateTime, and the result code is
            // still read and the handler called.
            DateTime.TryParseExact( serverUTC, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out serverUTCTime ); 


            int resultType = 0;
            HSPUnityPlugin.GetIntValue(ref res, ref resultType);
            // An empty string or a 12-digit string fails to parse, and the callback then receives
            // DateTime.MinValue, with the result code read as usual.
            HSPResult result = new HSPResult(resultType);

            ( (HSPCore.HSPRequestServerUTCCB)handler ).OnServerUTCReceive( serverUTCTime, result );
        }
    }


    public void hsp_core_addAfterLoginListener_onAfterLogin( string res ) {
        HSPUnityPlugin.Log ( "hsp_core_addAfterLoginListener_onAfterLogin : "  + res );

        // Broadcast events carry no handler id; every listener in the set is called in turn and
        // the content of res is not read.
        foreach ( HSPCore.HSPAfterLoginListener listener in HSPUnityPluginController.sReceiveAfterLoginListenerSet ) {
            listener.OnAfterLogin();
        }
    }

    public void hsp_core_addAfterLogoutListener_onAfterLogout( string res ) {
        HSPUnityPlugin.Log ( "hsp_core_addAfterLogoutListener_onAfterLogout : "  + res );

        // The same broadcast pattern as after-login, run over the after-logout set.
        foreach ( HSPCore.HSPAfterLogoutListener listener in HSPUnityPluginController.sReceiveAfterLogoutListenerSet ) {
            listener.OnAfterLogout();
        }
    }

    public void hsp_core_addAfterResetAccountListener_onAfterResetAccount( string res ) {
        HSPUnityPlugin.Log ( "hsp_core_addAfterResetAccountListener_onAfterResetAccount : "  + res );

        // Called for each listener in the after-reset set, with no arguments.
        foreach ( HSPCore.HSPAfterResetAccountListener listener in HSPUnityPluginController.sReceiveAfterResetAccountListenerSet ) {
            listener.OnAfterResetAccount();
        }
    }

    public void hsp_core_addAfterMappingToAccountListener_onAfterMappingToAccount( string res ) {
        HSPUnityPlugin.Log ( "hsp_core_addAfterMappingToAccountListener_onAfterMappingToAccount : "  + res );

        // Called for each listener in the after-mapping set; res is only logged.
        foreach ( HSPCore.HSPAfterMappingToAccountListener listener in HSPUnityPluginController.sReceiveAfterMappingToAccountListenerSet ) {
            listener.OnAfterMappingToAccount();
        }
}

    /// <summary>
    /// Before-events run through their own listener sets, separate from the after-event sets above.
    /// </summary>
    public void hsp_core_addBeforeLoginListener_onBeforeLogin( string res ) {
        HSPUnityPlugin.Log ( "hsp_core_addBeforeLoginListener_onBeforeLogin : "  + res );

        // Listeners are called in the set's enumeration order, and each one gets no arguments.
        foreach ( HSPCore.HSPBeforeLoginListener listener in HSPUnityPluginController.sReceiveBeforeLoginListenerSet ) {
            listener.OnBeforeLogin();
        }
    }

    public void hsp_core_addBeforeLogoutListener_onBeforeLogout( string res ) {
        HSPUnityPlugin.Log ( "hsp_core_addBeforeLogoutListener_onBeforeLogout : "  + res );

        // Same broadcast pattern as before-login, run over the before-logout set.
        foreach ( HSPCore.HSPBeforeLogoutListener listener in HSPUnityPluginController.sReceiveBeforeLogoutListenerSet ) {
            listener.OnBeforeLogout();
        }
    }

    public void hsp_core_addBeforeResetAccountListener_onBeforeResetAccount( string res ) {
        HSPUnityPlugin.Log ( "hsp_core_addBeforeResetAccountListener_onBeforeResetAccount : "  + res );

        // Runs every before-reset listener; no handler id is read.
        foreach ( HSPCore.HSPBeforeResetAccountListener listener in HSPUnityPluginController.sReceiveBeforeResetAccountListenerSet ) {
            listener.OnBeforeResetAccount();
        }
    }

    public void hsp_core_addBeforeMappingToAccountListener_onBeforeMappingToAccount( string res ) {
        HSPUnityPlugin.Log ( "hsp_core_addBeforeMappingToAccountListener_onBeforeMappingToAccount : "  + res );

        // Runs every before-mapping listener; no handler id is read.
        foreach ( HSPCore.HSPBeforeMappingToAccountListener listener in HSPUnityPluginController.sReceiveBeforeMappingToAccountListenerSet ) {
            listener.OnBeforeMappingToAccount();
        }
    }
    
    public void hsp_game_loadGames_onGamesLoad( string res ) {
        HSPUnityPlugin.Log ( "hsp_game_loadGames_onGamesLoad : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        if( handler != null && handler is HSPGame.HSPLoadGamesCB ) {
            // A zero or negative length gives an empty list, and the result code is then the next
            // value read.
            List<HSPGame> games = new List<HSPGame>();
            int gamesLength = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref gamesLength );
            // Each game is one int index used to build an HSPGame; the result code follows the
            // whole list.
            for( int i = 0; i<gamesLength; ++i ) {
                int gamesIndex = 0;
                HSPUnityPlugin.GetIntValue( ref res, ref gamesIndex );
                HSPGame game = new HSPGame( gamesIndex );
                games.Add( game ); 
            }
            
            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);

            ( (HSPGame.HSPLoadGamesCB)handler ).OnGamesLoad( games, result );
        }
    }

    public void hsp_gameLog_loadGameLogs_onGameLogsLoad( string res ) {
        HSPUnityPlugin.Log ( "hsp_gameLog_loadGameLogs_onGameLogsLoad : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        if( handler != null && handler is HSPGameLog.HSPLoadGameLogsCB ) {
            List<HSPGameLog> logs = new List<HSPGameLog>();
            int logsLength = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref logsLength );
            // Each log entry is one int index used to build an HSPGameLog.
            for( int i = 0; i<logsLength; ++i ) {
                int logsIndex = 0;
                HSPUnityPlugin.GetIntValue( ref res, ref logsIndex );
                HSPGameLog game = new HSPGameLog( logsIndex );
                logs.Add( game ); 
            }
            
            // The result code is read only after every log index has been consumed.
            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);

            ( (HSPGameLog.HSPLoadGameLogsCB)handler ).OnGameLogsLoad( logs, result );
        }
    }

    public void hsp_gameMail_loadGameMails_onGameMailsLoad( string res ) {
        HSPUnityPlugin.Log ( "hsp_gameMail_loadGameMails_onGameMailsLoad : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];
        if( handler != null && handler is HSPGameMail.HSPLoadGameMailsForPageCB ) {
            List<HSPGameMail> mails = new List<HSPGameMail>();
            int mailsLength = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref mailsLength );
            // Each mail arrives as a single int index that HSPGameMail is built from; the mail
            // data itself is not in this message.
            for( int i = 0; i<mailsLength; ++i ) {
                int mailsIndex = 0;
                HSPUnityPlugin.GetIntValue( ref res, ref mailsIndex );
                HSPGameMail mail = new HSPGameMail( mailsIndex );
                mails.Add( mail ); 
            }

            // The page count follows the mail list, so it can only be read once every mail index
            // has been consumed.
            int pageCnt = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref pageCnt);
            
            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);

            ( (HSPGameMail.HSPLoadGameMailsForPageCB)handler ).OnGameMailsLoad( mails, pageCnt, result );
        }
    }

    public void hsp_gameMail_queryNewGameMailCount_onGameMailCountReceive( string res ) {
        HSPUnityPlugin.Log ( "hsp_gameMail_queryNewGameMailCount_onGameMailCountReceive : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        if( handler != null && handler is HSPGameMail.HSPQueryNewGameMailCountCB ) {
            // The count comes first and is passed on exactly as read, followed by the result code.
            int mailsCount = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref mailsCount);

            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);

            ( (HSPGameMail.HSPQueryNewGameMailCountCB)handler ).OnGameMailCountReceive( mailsCount, result );
        }
    }

    

    public void hsp_gameMail_sendGameMail_onGameMailSend( string res ) {
        HSPUnityPlugin.Log ( "hsp_gameMail_sendGameMail_onGameMailSend : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];


        if( handler != null && handler is HSPGameMail.HSPSendGameMailCB ) {
            // The sent mail comes back as a single index, read before the result code.
            int mailIndex = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref mailIndex);
            
            // HSPGameMail is built from the index alone, the same way the mail list builds each
            // entry.
            HSPGameMail mail = new HSPGameMail( mailIndex );
            
            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);

            ( (HSPGameMail.HSPSendGameMailCB)handler ).OnGameMailSend( mail, result );
        }
    }

    public void hsp_gameMail_removeGameMail_onGameMailRemove( string res ) {
        HSPUnityPlugin.Log ( "hsp_gameMail_removeGameMail_onGameMailRemove : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        // Remove and modify both carry only the result code after the handler id.
        if( handler != null && handler is HSPGameMail.HSPRemoveGameMailCB ) {
            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);

            ( (HSPGameMail.HSPRemoveGameMailCB)handler ).OnGameMailRemove( result );
        }
    }

    public void hsp_gameMail_modifyGameMail_onGameMailModify( string res ) {
        HSPUnityPlugin.Log ( "hsp_gameMail_modifyGameMail_onGameMailModify : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        // Same layout as remove; the handler must be an HSPModifyGameMailCB.
        if( handler != null && handler is HSPGameMail.HSPModifyGameMailCB ) {
            int resultType = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref resultType);

            HSPResult result = new HSPResult (resultType);

            ( (HSPGameMail.HSPModifyGameMailCB)handler ).OnGameMailModify( result );
        }
    }

    public void hsp_itemDelivery_requestItemDelivery_onRequestItemDelivery( string res ) {
        HSPUnityPlugin.Log( "hsp_itemDelivery_requestItemDelivery_onRequestItemDelivery : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        if( handler != null && handler is HSPItemDelivery.HSPRequestItemDeliveryCB ) {
            // Item delivery also puts the result code first, before the delivery id, the item list
            // and the finish time.
            int resultType = 0;
            HSPUnityPlugin.GetIntValue(ref res, ref resultType);
            HSPResult result = new HSPResult( resultType );

            // The delivery id is a long, so it is read with GetLongValue.
            long deliveryId = 0;
            HSPUnityPlugin.GetLongValue( ref res, ref deliveryId);

            List<HSPItemDelivery.HSPItemInfo> insrtedItemInfoList = new List<HSPItemDelivery.HSPItemInfo>();
            int insrtedItemInfoListLength = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref insrtedItemInfoListLength );
            // Each item is five fields in fixed order: name, inserted entity id, item id,
            // attributes string, remaining seconds. Reading them in another order shifts every
            // following item.
            for( int i = 0; i<insrtedItemInfoListLength; ++i ) {
                string name = string.Empty;
                HSPUnityPlugin.GetStringValue(ref res, ref name);
                long insertedEntityId = 0;
                HSPUnityPlugin.GetLongValue( ref res, ref insertedEntityId);
                int itemId = 0;
                HSPUnityPlugin.GetIntValue( ref res, ref itemId);
                string itemAttrs = string.Empty;
                HSPUnityPlugin.GetStringValue(ref res, ref itemAttrs);
                long remainTimeSecond = 0;
                HSPUnityPlugin.GetLongValue( ref res, ref remainTimeSecond);

                // Example: two items take ten reads in this loop, two each of name, entity id,
                // item id, attributes and remaining seconds, before finishTime is read.
                HSPItemDelivery.HSPItemInfo info = new HSPItemDelivery.HSPItemInfo( name, insertedEntityId, itemId, itemAttrs, remainTimeSecond );

                insrtedItemInfoList.Add( info ); 
            }
            
            // The finish time is passed on as the raw string; it is not parsed here, unlike the
            // server UTC message.
            string finishTime = string.Empty;
            HSPUnityPlugin.GetStringValue( ref res, ref finishTime);
            

            ( (HSPItemDelivery.HSPRequestItemDeliveryCB)handler ).OnRequestItemDelivery( result, deliveryId, insrtedItemInfoList, finishTime );
        }
    }

    /// <summary>
    /// Both app-link send messages report through the same HSPSendAppLinkMessageCB, whether the
    /// target was given by mid or by member number.
    /// </summary>
    public void hsp_line_sendAppLinkMessageWithMid_onMessageSend( string res ) {
        HSPUnityPlugin.Log( "hsp_line_sendAppLinkMessageWithMid_onMessageSend : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        if( handler != null && handler is HSPLine.HSPSendAppLinkMessageCB ) {
            int resultType = 0;
            HSPUnityPlugin.GetIntValue(ref res, ref resultType);
            HSPResult result = new HSPResult( resultType );
    
            ( (HSPLine.HSPSendAppLinkMessageCB)handler ).OnMessageSend( result );
        }
    }

    public void hsp_line_sendAppLinkMessageWithMemberNo_onMessageSend( string res ) {
        HSPUnityPlugin.Log( "hsp_line_sendAppLinkMessageWithMemberNo_onMessageSend : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        // Same decode as the mid variant above.
        if( handler != null && handler is HSPLine.HSPSendAppLinkMessageCB ) {
            int resultType = 0;
            HSPUnityPlugin.GetIntValue(ref res, ref resultType);
            HSPResult result = new HSPResult( resultType );
    
            ( (HSPLine.HSPSendAppLinkMessageCB)handler ).OnMessageSend( result );
        }
    }

    public void hsp_line_queryLineFriends_onFriendsReceive( string res ) {
        HSPUnityPlugin.Log( "hsp_line_queryLineFriends_onFriendsReceive : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        if( handler != null && handler is HSPLine.HSPQueryLineFriendsCB ) {
            List<HSPLine.HSPLineProfile> lineFriends = new List<HSPLine.HSPLineProfile>();
            int lineFriendsLength = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref lineFriendsLength );
            // Each friend is five fields: display name, picture URL, status message, mid, member
            // number. A zero length gives an empty list, and the total count is still read after
            // it.
            for( int i = 0; i<lineFriendsLength; ++i ) {
                string displayName = string.Empty;
                HSPUnityPlugin.GetStringValue( ref res, ref displayName);
                
                string pictureUrl = string.Empty;
                HSPUnityPlugin.GetStringValue( ref res, ref pictureUrl);
                
                string statusMessage = string.Empty;
                HSPUnityPlugin.GetStringValue( ref res, ref statusMessage);
                
                string mid = string.Empty;
                HSPUnityPlugin.GetStringValue( ref res, ref mid);
                
                long memberNo = 0;
                HSPUnityPlugin.GetLongValue( ref res, ref memberNo);

                // The constructor takes its arguments in a different order from the reads: display
                // name, mid, picture URL, then member number.
                HSPLine.HSPLineProfile profile = new HSPLine.HSPLineProfile( displayName, mid, pictureUrl, pictureUrl, memberNo );
                lineFriends.Add( profile ); 
            }
            
            // The total count comes after the list and can differ from the number of profiles
            // decoded here.
            int totalCount = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref totalCount);

            int resultType = 0;
            HSPUnityPlugin.GetIntValue(ref res, ref resultType);
            HSPResult result = new HSPResult( resultType );
    

            ( (HSPLine.HSPQueryLineFriendsCB)handler ).OnFriendsReceive( lineFriends, totalCount, result );
        }
    }

    public void hsp_line_queryMids_onMidsReceive( string res ) {
        HSPUnityPlugin.Log( "hsp_line_queryMids_onMidsReceive : "  + res );
        int handlerId = -1;
        HSPUnityPlugin.GetIntValue(ref res, ref handlerId);
        object handler = sHandlerMap[handlerId];

        if( handler != null && handler is HSPLine.HSPQueryMidsCB ) {
            Dictionary<long, string> midMap = new Dictionary<long, string>();
            int midMapLength = 0;
            HSPUnityPlugin.GetIntValue( ref res, ref midMapLength );
            // Each entry is a long member number followed by its mid string.
            for( int i = 0; i<midMapLength; ++i ) {
                long memberNo = 0;
                string mid = string.Empty;

                HSPUnityPlugin.GetLongValue( ref res, ref memberNo);
                HSPUnityPlugin.GetStringValue( ref res, ref mid);

                // Dictionary.Add throws ArgumentException if the same member number arrives twice,
                // which stops the decode before the handler is called.
                midMap.Add( memberNo, mid ); 
            }
            
            // The result code comes after the whole map, so every entry has to be read first.
            int resultType = 0;
            HSPUnityPlugin.GetIntValue(ref res, ref resultType);
            HSPResult result = new HSPResult( resultType );
    

            ( (HSPLine.HSPQueryMidsCB)handler ).OnMidsReceive( midMap, result );
        }
    }

}
