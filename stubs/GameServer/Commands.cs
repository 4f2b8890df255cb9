// Stand-in for the game's own server: the command and result numbers of the protocol, as src/RALREVAN/Proto.Generated.cs declares them.
namespace GameServer
{
    public enum AuthCommands
    {
        authenticate, reopen, createUser
    }

    public enum BaseCommands
    {
        getTime, getMessages, sendMessage, deleteMessages, verifyIapReceiptIos, verifyIapReceiptAndroid, broadcastWorld, broadcastStatus
    }

    public enum ResponseCode
    {
        success = 0, unknownSQLError = -1, missingParameters = -2, invalidParameter = -3, unknownException = -4, unsupportedClientVersion = -5, invalidSignature = -6, invalidAuthorization = 1, loginPreempted = 2, expiredSession = 3
    }

    public enum VerifyIapReceiptResponseCode
    {
        verificationSucceeded = 0, verificationFailed = 100, verificationIncomplete = 101
    }

    public enum HelpTaskError
    {
        helpTaskErrorInvalid = 0, helpTaskCompleted = 100
    }

    public enum JoinUserEventErrorCodes
    {
        errorCodeInvalid = 0, eventNoLongerExists = 100, eventIsFull = 101, eventHasExpired = 102, noMoreStrangerSlots = 103, userAlreadyInEvent = 104
    }

    public enum OfferingError
    {
        offeringErrorNone = 0, offeringNotFound = -100, offeringAlreadySold = 100, offeringNotSold = 101
    }

    public enum RecoveryCodeError
    {
        recoveryCodeErrorNone = 0, recoveryCodeNotFound = 100, recoveryCodeExpired = 101
    }

    public enum WorldBuilderCommands
    {
        worldBuilderCommandsInvalid = 0, setGameState = 50, getGameState = 51, setFavorite = 52, getFavorites = 53, queryUser = 54, queryUsers = 55, updateUser = 56, associateUser = 57, migrateToExistingUser = 58, migrateExistingToUser = 59, statusWatchUsers = 61, endStatusWatchUsers = 62, worldWatchUser = 63, endWorldWatchUser = 64, queryUserOfferings = 65, queryRandomAds = 66, queryRandomAdsForItemId = 67, addOffering = 68, buyOffering = 69, cancelOffering = 70, createAdForOffering = 71, collectPurchasedOffering = 72, createHelpTask = 73, cancelHelpTask = 74, completeHelpTask = 75, getHelpTasks = 76, destroyHelpTasks = 77, createUserEvent = 78, joinUserEvent = 79, deleteUserEvent = 80, getUserEventParticipants = 81, getUserEventsForUser = 82, getFollowers = 84, addVisitor = 85, getVisitors = 86, getLocations = 87, exchangeAuthIdsForUserIds = 88, getHelpers = 89, checkIsFavorite = 90, checkIsFollower = 91, getNumFollowers = 92, getNumRecentVisitors = 93, likeUser = 94, getNumLikes = 95, getLikes_NPC = 96, likeNPC = 97, unlikeNPC = 98, checkIsLiked = 99, getCurrentUsersScores = 100, getUserLeaderboard = 101, setUserLeaderboardScore = 102, getFavoritesLeaderboard = 103, getSaveGameList = 83, migrateToSaveGame = 104, updateFriendsLeaderboard = 105, getFriendsLeaderboard = 106, getTownInfo = 107, exchangeRecoveryCode = 108, switchToRecoveredGame = 109, getCurrentUsersGroupScores = 110, getFavoritesGroupScores = 111, updateGroupScore = 112, getGroupScoresForUserIds = 113
    }
}
