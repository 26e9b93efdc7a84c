-- Gas database of FlowCalc: the standard gases, one row each.
-- rs: specific gas constant in J/(kg K) = 8314.46 / molar mass; rho: density in kg/m3 at 0 degC
-- and 1013.25 mbar (DIN 1343); both are public physical data.
-- factor: thermal mass flow gas factor relative to air (air = nitrogen = 1.00), from the gas
-- correction factors that MKS Instruments publishes for thermal mass flow controllers; natural gas
-- and Biogas1 by that table's mixture rule 1/f = sum(x_i / f_i) over their main components.
-- heat_rating: lower heating value in kWh/m3 at 0 degC and 1013.25 mbar, 0 for gases that do not burn.
-- nusselt and gas_offset: the neutral values 1 and 0.

CREATE TABLE IF NOT EXISTS gas (
  id            INT          NOT NULL PRIMARY KEY,
  name          VARCHAR(32)  NOT NULL,
  rs            FLOAT        NOT NULL,
  rho           FLOAT        NOT NULL,
  nusselt       FLOAT        NOT NULL,
  factor        FLOAT        NOT NULL,
  gas_offset    FLOAT        NOT NULL,
  heat_rating   FLOAT        NOT NULL,
  flowcalc_name VARCHAR(64)  NOT NULL,
  description   VARCHAR(128) NOT NULL
);

DELETE FROM gas;
INSERT INTO gas (id, name, rs, rho, nusselt, factor, gas_offset, heat_rating, flowcalc_name, description) VALUES
(1, 'Air', 287.06, 1.2929, 1.0, 1.00, 0.0, 0, 'Air', 'Dry air'),
(2, 'CO2', 188.92, 1.9768, 1.0, 0.70, 0.0, 0, 'Carbon dioxide', 'Carbon dioxide CO2'),
(3, 'N2O', 188.91, 1.9780, 1.0, 0.71, 0.0, 0, 'Nitrous oxide', 'Nitrous oxide N2O'),
(4, 'N2', 296.80, 1.2505, 1.0, 1.00, 0.0, 0, 'Nitrogen', 'Nitrogen N2'),
(5, 'O2', 259.83, 1.4290, 1.0, 0.99, 0.0, 0, 'Oxygen', 'Oxygen O2'),
(6, 'NG', 486.23, 0.7700, 1.0, 0.71, 0.0, 10.0, 'Natural gas', 'Natural gas (92 % CH4, 5 % C2H6, 3 % N2)'),
(7, 'Ar', 208.13, 1.7837, 1.0, 1.39, 0.0, 0, 'Argon', 'Argon Ar'),
(8, 'He', 2077.26, 0.1785, 1.0, 1.45, 0.0, 0, 'Helium', 'Helium He'),
(9, 'H2', 4124.24, 0.0899, 1.0, 1.01, 0.0, 3.0, 'Hydrogen', 'Hydrogen H2'),
(10, 'C3H8', 188.55, 2.0098, 1.0, 0.36, 0.0, 25.9, 'Propane', 'Propane C3H8'),
(11, 'CH4', 518.26, 0.7175, 1.0, 0.72, 0.0, 9.97, 'Methane', 'Methane CH4'),
(12, 'Biogas', 305.34, 1.2212, 1.0, 0.71, 0.0, 5.98, 'Biogas1', 'Biogas (60 % CH4, 40 % CO2)');
