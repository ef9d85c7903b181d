/*
 * Lists the possible replies to a yes/no prompt, including apply-to-all choices and a
 * not-yet-answered state.
 */
namespace DalnoVan.Entities
{
    public enum BackupRunAnswers
    {
        NotAnswered,
        Yes,
        No,
        YesToAll,
        NoToAll
    }
}
