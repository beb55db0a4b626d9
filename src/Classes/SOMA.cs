/*
 * Searches for a weight vector for the network held in net using an all-to-all migrating
 * population. Each candidate is scored by loading it into the network and summing absolute output
 * errors. All2All_OneAfterAnother seeds the population and moves every individual towards every
 * other one along a stepped path, tracking the best vector in LeaderCost and LeaderIndex. run both
 * scores candidates and loads the final winner.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Prediktor1;

namespace Prediktor1.Classes {
	public class SOMA {		
		#region Constructor
		public SOMA(NeuralNetworkT.NeuralNet net) {
			this.net = net;
		}
		#endregion
	
		#region Events
		public	delegate	void			IndividualEvaluatedEventHandler (object sender, double Cost, double[] parametres);
		public	delegate	void			newLeaderEventHandler (object sender, double Cost, double[] parametres);		
		public	delegate	void			endOfMigrationEventHandler (object sender, int progress);
				
		public	event		IndividualEvaluatedEventHandler	IndividualEvaluated;
		public	event		newLeaderEventHandler			newLeader;
		public	event		endOfMigrationEventHandler			endOfMigration;
		#endregion
		
		#region Fields
		public			NeuralNetworkT.NeuralNet			net;
		private			Random 			RandomNumber = new Random();			
		/// <summary>
		/// All2All_OneAfterAnother resets this and LeaderIndex, so each call finds its own leader
		/// among its own population.
		/// </summary>
		public			double			LeaderCost = Int32.MaxValue;
		/// <summary>
		/// Each scoring replaces this with a fresh one-element array. The search keeps its
		/// per-individual costs in a local array of the same name.
		/// </summary>
		public			double[]		V_Costs = new double[1];
		public			int				m=0,leaders=0,LeaderIndex=0,neuronCount;
		#endregion
		
		#region Methods
		public void All2All_OneAfterAnother(double Step, double PathLength, 
		                                    double Prt, double Mindiv, 
		                                    int migrations, int PopSize,
		                                    int[] V_LowerBounds, int[] V_HigherBounds,
		                                    double[][] inputsTonet, double[][] outputsDesired, double[] netLeader) {
			// The dimension comes from the upper bounds, so netLeader and the lower bounds need at
			// least as many entries.
			int Dim = V_HigherBounds.Length;
			double[,] V_Populacija = new double [PopSize, Dim];
			double[] V_Costs = new double[PopSize];
			bool[] BB_Maska = new bool[Dim];
			double[] V_POMIG1 		= new double[Dim];
			double[] V_PomIndd		= new double[Dim];
			LeaderCost = Int32.MaxValue;
			LeaderIndex = 0;
			
			// stvaranje pocetne populacije
			for (int i=0 ; i<PopSize ; i++) {
				for (int j=0 ; j<Dim ; j++) {
					// Individual 0 copies netLeader. The others are uniform within their bounds,
					// e.g. bounds -5 and 5 with NextDouble 0.25 give -2.5.
					if(i!=0) V_Populacija[i,j] = (V_LowerBounds[j] + RandomNumber.NextDouble() * (V_HigherBounds[j] - V_LowerBounds[j]));
					else V_Populacija[i,j] = netLeader[j];
				}
					double[] _V = new double[Dim];
					for (int j=0 ; j<Dim ; j++)
						_V[j] = V_Populacija[i,j];
					V_Costs[i] = clasificatePopulation(_V, Dim, inputsTonet, outputsDesired);
					onIndividualEvaluated(V_Costs[i], _V);
				// evaluiranje populacije i trazenje prvog vodje
				
				if(V_Costs[i] < LeaderCost) {
					LeaderCost=V_Costs[i];
					LeaderIndex=i;
					System.Threading.Interlocked.Increment(ref leaders);
					onNewLeader(V_Costs[i], _V); 
				}
			}	
			m=0;
			#region Main_ciklus 
			while (m < migrations) {
				for (int i=0 ; i<PopSize ; i++) {
					for (int j=0 ; j<PopSize ; j++) {
						if(j!=i) {
							#region onePathPerIndividual
							for (int h=0 ; h<Dim ; h++) V_POMIG1[h] = V_Populacija[i,h];
							
							// t takes the values 0, Step, 2·Step and so on while below PathLength.
							// With Step 0.11 and PathLength 3 that gives about 28 positions, and
							// any t above 1 overshoots past individual j.
							for (double t=0 ; t<PathLength ; t=t+Step) {
								
								bool searching = true;
								while (searching){
									for (int g=0 ; g<Dim ; g++) {
										// Next(10000) yields 0 to 9999, so the modulo changes
										// nothing and each dimension is picked with probability
										// Prt. The outer loop repeats until at least one dimension
										// is picked.
										double d = ((RandomNumber.Next(10000)) % 10001) ;
										if(d < (Prt * 10000)) { 
											BB_Maska[g] = true;
											searching = false; 
										} else BB_Maska[g] = false;											
									}
								}
								for(int d = 0 ; d < Dim ; d++) {
									double e = V_POMIG1[d];
									double f = V_Populacija[j,d];
									bool b = BB_Maska[d];
									// Picked dimensions move from the path start towards j, e.g.
									// start 1, target 3 and t 0.5 give 2.
									if(b) V_PomIndd[d] = e + (f - e) * t;
      								else V_PomIndd[d] = e; 
									// Out-of-bounds coordinates are redrawn uniformly inside the
									// bounds, not clipped.
									if(V_PomIndd[d] < V_LowerBounds[d] || V_PomIndd[d] > V_HigherBounds[d]) {
										V_PomIndd[d] = V_LowerBounds[d] + RandomNumber.NextDouble() * (V_HigherBounds[d]-V_LowerBounds[d]);
									}
								}									
									double cost = clasificatePopulation(V_PomIndd, Dim, inputsTonet, outputsDesired);
									onIndividualEvaluated(cost, V_PomIndd);
									// An improvement replaces individual i at once, but later
									// steps still start from the copy taken before the path began.
									if(cost < V_Costs[i])
									{
										V_Costs[i]=cost;
										for (int h=0 ; h<Dim ; h++)
											V_Populacija[i,h]= V_PomIndd[h];
										
											// A new overall best ends this path early, and the
											// loop moves on to the next target j.
											if(cost < LeaderCost)
											{
												System.Threading.Interlocked.Increment(ref leaders);
												LeaderCost = cost;
												LeaderIndex = i;
												onNewLeader(cost, V_PomIndd);
												break;
											}							
									}
									// Progress is the integer percentage of completed migrations,
									// e.g. m 2 of 8 gives 25. Because it is computed before m
									// grows, it never reaches 100.
									onEndOfMigration(100 * m / migrations);
							}
							#endregion
						}
					}
				}
				onEndOfMigration(100 * m / migrations); 
				m++;
			}
            #endregion
			double[] items = new double[Dim];
			for (int q=0 ; q<Dim ; q++) items[q] = V_Populacija[LeaderIndex, q];
			
			
			// Scoring the leader's weights once more leaves them loaded in the network.
			run(items, inputsTonet, outputsDesired);
		}

		public virtual void onIndividualEvaluated(double Cost, double[] parametres) {
			if(IndividualEvaluated != null) {
				IndividualEvaluated(this, Cost, parametres);
			}
		}
		
		public virtual void onNewLeader(double Cost, double[] parametres) {
			if(newLeader != null) {
				newLeader(this, Cost, parametres);
			}
		}
		
		public virtual void onEndOfMigration(int progress) {
			if(endOfMigration != null) {
				endOfMigration(this, progress);
			}
		}
		
		public double clasificatePopulation(double[] V_Whole, int Dim, double[][] inputs, double[][] outputs) {
			V_Costs		= new double[1];
			V_Costs[0]	= this.run(V_Whole, inputs, outputs);
			
			return (V_Costs[0]);	
		}

		private double run(double[] V_tmp, double[][] inputs, double[][] outputs)
		{		
				try
				{
				    int idx = 0;

				    // Layer 0 is skipped. Later neurons' input connections take consecutive
				    // entries of V_tmp, so the vector's order must match this layer, neuron and
				    // Input enumeration order.
				    for (int i=0 ; i<net.m_layers.Count ; i++){
				    	for (int j=0 ; j<net.m_layers[i].Count ; j++){
				    		if(i!=0) {
				    		foreach (KeyValuePair<NeuralNetworkT.INeuronSignal, NeuralNetworkT.NeuralFactor> neuronSignal in net.m_layers[i][j].Input)
							{
								neuronSignal.Value.Weight      = V_tmp[idx];
								Array.Resize(ref V_tmp, V_tmp.Length+1);
								idx++;
							}
						}
				    	}
				    }
				    double cost = 0;
				    // For example, outputs 0.8 and 0.1 against targets 1 and 0 add 0.3 to the
				    // cost.
				    for (int q = 0; q < inputs.Length; ++q)
						{
				
							for (int i = 0; i < inputs[q].Length; ++i)
								net.PerceptionLayer[i].Output = inputs[q][i];			
							
							net.Pulse();
							
							for (int i = 0; i < outputs[q].Length; ++i) {
								
								double outputReal = Math.Abs(net.OutputLayer[i].Output-outputs[q][i]);
								
								cost+=outputReal;
							}
						}
				
					
				    return cost;
				}catch{
					// Because the comparisons are strict, a candidate scored this way never
					// replaces an individual or the leader.
					return double.MaxValue;
				}
		}
		#endregion
		/// <summary>
		/// Builds a text formula for each output from the hidden neurons' input weights and biases
		/// and the output's bias, restarting input numbering for each hidden neuron, and shows it
		/// in a message box.
		/// </summary>
		private void preved(object sender, EventArgs e)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			int outputnum = 0;
			foreach (NeuralNetworkT.INeuron output in net.OutputLayer) {
				NeuralNetworkT.Neuron outputNeuron = (NeuralNetworkT.Neuron)output;
				builder.Append("output "+outputnum.ToString()+"=1 / (1 + Exp(-((");
				string separator = "";
				foreach (NeuralNetworkT.Neuron hidden in net.HiddenLayers) {
					int inputsIdx=0;
					builder.Append(separator+"1 / (1 + Exp(-(");
					separator = "+";
					foreach (KeyValuePair<NeuralNetworkT.INeuronSignal, NeuralNetworkT.NeuralFactor> input_parameters in hidden.m_input){
						builder.Append("input"+inputsIdx.ToString()+"*"+input_parameters.Value.Weight.ToString()+"+");
						inputsIdx++;
					}
					builder.Append(hidden.m_bias.Weight.ToString()+")))");
				}
				builder.Append(")+"+outputNeuron.m_bias.Weight.ToString()+")))\r\n");
				outputnum++;
			}
			MessageBox.Show(builder.ToString());
		}
	}
}
