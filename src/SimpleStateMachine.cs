/*
 * Runs integer-keyed states, each a bundle of callbacks. States are registered with InitState and
 * one is picked with SetInitialState; each Update fires that state's OnInit once, asks the current
 * state for its next id, switches with OnFini and OnInit when the id differs, then calls OnUpdate.
 */
using System;
using System.Collections.Generic;

public class SimpleState
{
	public int StateId;

	public Action	OnInit;
	public Action	OnFini;
	public Func< int >	NextStateId;
	public Action< float >	OnUpdate;
}

public class SimpleStateMachine
{
	public SimpleStateMachine()
	{
	}

	Dictionary< int, SimpleState >	_states = new Dictionary<int, SimpleState>();
	SimpleState	_currentState;

	public void	InitState( int id, SimpleState state )
	{
		_states[id] = state;
	}

	Action _initalStateOnInit;
	public void	SetInitialState( int id )
	{
		_currentState = _states[id];
		_initalStateOnInit = _currentState.OnInit;
	}

	public void	Destroy()
	{
		if ( _currentState != null )
		{
			if ( _currentState.OnFini != null ) _currentState.OnFini();
			_currentState = null;
		}

		_states.Clear();
	}

	public void Update( float dt )
	{
		if (_initalStateOnInit != null)
		{
			Action onInit = _initalStateOnInit;
			_initalStateOnInit = null;
			onInit();
		}

		if ( _currentState != null )
		{
			SwitchState( _currentState.NextStateId() );	
		}

		if ( _currentState != null )
		{
			_currentState.OnUpdate( dt );	
		}
	}

	public void	SwitchState( int id )
	{
		// Returning its own id keeps a state in place without re-running OnInit.
		if ( id != _currentState.StateId )
		{
			if ( _currentState.OnFini != null ) _currentState.OnFini();
			_currentState = _states[id];

			if ( _currentState.OnInit != null ) _currentState.OnInit();
		}
	}
}
