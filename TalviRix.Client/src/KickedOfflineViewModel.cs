/*
 * Backs the kicked-offline dialog: Submit runs whatever callback the opener stored in
 * SubmitContinue, if any, and then closes the dialog.
 */
namespace TalviRix.Client;
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using System;

public class KickedOfflineViewModel : Screen
{
    Action submitContinue;
    public Action SubmitContinue
    {
        get => this.submitContinue;
        set
        {
            if (object.Equals(this.submitContinue, value))
                return;
            this.submitContinue = value;
            this.OnPropertyChanged(nameof(SubmitContinue));
        }
    }
    public void Submit()
    {
        SubmitContinue?.Invoke();
        TryClose();
    }
}
